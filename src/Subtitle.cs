/*
 * Stacks on-screen subtitles using a shared static list kept in show order. Show fades a subtitle
 * in and appends it, and each subtitle then eases every frame toward the top of the one before it.
 * Hide takes a subtitle out of the stack and fades it out.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Subtitle : MonoBehaviour {
    public Text text;

    static List<Subtitle> _subList = new List<Subtitle>();
    private RectTransform _textTransform;

    private float Top {
        get {
            return text.GetComponent<RectTransform>().anchoredPosition.y + text.preferredHeight;
        }
    }

    private void Awake() {
        transform.position = new Vector3(10000, 10000, 10000);
        _textTransform = text.GetComponent<RectTransform>();
    }

    /// <summary>
    /// The first entry sits at 36, and later ones at the previous entry's Top; for example, one at
    /// 36 with text 40 high puts the next at 76.
    /// </summary>
    private float EvaluateHeight() {
        Subtitle above = null;
        int index = _subList.IndexOf(this);
        if (index > 0) {
            above = _subList[index-1];
        }
        if (above != null) {
            return above.Top;
        }
        return 36;
    }

    public void Show(string str) {
        CleanList();
        GetComponent<CanvasGroup>().alpha = 0;
        VelveZo.Core.AsyncHelper.StartCoroutine(
            GetComponent<CanvasGroup>().Fade(1, 0.15f)
            );
        text.text = str;

        _subList.Add(this);

        if (_subList.Count > 0) {
            // Snaps straight to the target so a new subtitle does not slide in from an old
            // position.
            _textTransform.anchoredPosition = new Vector2(0, EvaluateHeight());
        }
    }
    public void Hide() {
        _subList.Remove(this);
        VelveZo.Core.AsyncHelper.StartCoroutine(
            GetComponent<CanvasGroup>().Fade(0, 0.15f)
            );
    }

    private void Update() {
        _textTransform.anchoredPosition = Vector2.Lerp(
            _textTransform.anchoredPosition,
            new Vector2(0, EvaluateHeight()),
            Time.deltaTime * 4
            );
    }

    /// <summary>
    /// Drops entries whose objects were destroyed, stepping i back so the next entry is not
    /// skipped.
    /// </summary>
    public static void CleanList() {
        for (int i = 0; i < _subList.Count; i++) {
            if (_subList[i] == null) {
                _subList.RemoveAt(i);
                i--;
            }
        }
    }
}
