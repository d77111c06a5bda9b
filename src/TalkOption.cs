/*
 * One animated choice button. EnableWithText shows it after a delay, rising 70 units into place,
 * and marks it ready only when that tween has finished. Disperse and Condense tween it between its
 * resting position and one offset by pushedOutOffset. Animate plays the chosen-option effect,
 * AnimateOut fades its background after that effect, and Deactivate makes it fall away.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TalkOption : MonoBehaviour {
    private bool _isReady;

    public Image buttonImage;
    public Image background;
    public Text optionText;
    private float _timeAnimated;
    private bool _isExpanded;

    public float tweenInTime = 0.45f;

    public bool isReady { get { return _isReady; } }
    public Vector3 pushedOutOffset = Vector3.zero;

    private Vector3 _inPos = Vector3.zero;
    private Vector3 _outPos = Vector3.zero;

    /// <summary>
    /// When on, the text turns pale yellow at 110% scale; when off, it returns to white at normal
    /// scale.
    /// </summary>
    public void Highlight(bool on) {
        if (on) {
            optionText.color = new Color(1f, 1f, 0.5f);
            optionText.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
        }
        else {
            optionText.color = Color.white;
            optionText.transform.localScale = Vector3.one;
        }
    }

    public void EnableWithText(string text, float delay) {
        StartCoroutine(DoEnableWithText(text, delay));
    }

    /// <summary>
    /// Both positions are captured from where the object stands at call time, so calling this while
    /// the button is still displaced moves its resting point too.
    /// </summary>
    private IEnumerator DoEnableWithText(string text, float delay) {
        optionText.text = text;
        gameObject.SetActive(true);
        background.gameObject.SetActive(false);
        optionText.gameObject.SetActive(false);
        buttonImage.CrossFadeAlpha(0f, 0f, false);

        _inPos = transform.localPosition;
        _outPos = transform.localPosition + pushedOutOffset;

        yield return new WaitForSeconds(delay);

        background.gameObject.SetActive(true);
        optionText.gameObject.SetActive(true);
        Color c = buttonImage.color;
        c.a = 0;

        buttonImage.CrossFadeAlpha(1f, 0.25f, false);
        background.GetComponent<CanvasGroup>().alpha = 0f;
        StartCoroutine(background.GetComponent<CanvasGroup>().Fade(1f, 0.3f));
        gameObject.transform.localPosition = _inPos - (Vector3.up * 70);

        // Goes to the offset position if the group was dispersed before this option appeared.
        iTween.MoveTo(gameObject, new Hashtable {
            {"position", _isExpanded ? _outPos : _inPos},
            {"time", tweenInTime},
            {"islocal", true },
            {"easetype", iTween.EaseType.easeOutQuint}
        });
        // isReady, which gates selection, turns true only after the tween time plus 0.025 s.
        yield return new WaitForSeconds(tweenInTime + 0.025f);
        _isReady = true;
        GetComponent<Animator>().SetTrigger("start");
    }

    /// <summary>
    /// _isExpanded is remembered so that an option enabled later tweens to the matching position.
    /// </summary>
    public void Disperse() {
        _isExpanded = true;
        iTween.MoveTo(gameObject, new Hashtable {
            {"position", _outPos },
            {"time", 0.25f},
            {"islocal", true },
            {"easetype", iTween.EaseType.easeOutCubic}
        });
    }

    public void Condense() {
        _isExpanded = false;
        iTween.MoveTo(gameObject, new Hashtable {
            {"position", _inPos },
            {"time", 0.25f},
            {"islocal", true },
            {"easetype", iTween.EaseType.easeOutCubic}
        });
    }

    void Burst() {
        StartCoroutine(background.GetComponent<CanvasGroup>().Fade(0, 0.5f));
    }

    public void Animate() {
        _timeAnimated = Time.time;
        buttonImage.CrossFadeAlpha(0f, 0.4f, false);
        iTween.ScaleBy(background.gameObject, new Hashtable {
			{ "amount",  new Vector3(1.35f, 1.35f, 1.35f) },
			{ "time",  0.7f },
			{ "delay",  0.0f },
			{ "easetype" ,  iTween.EaseType.easeOutQuint}
		});
    }

    /// <summary>
    /// Acts only after Animate. Burst is delayed so the background fade starts when Animate's 0.7 s
    /// scale ends; for example, called 0.3 s after Animate, it waits 0.4 s. Clamping keeps the
    /// delay between 0 and 1.
    /// </summary>
    public void AnimateOut() {
        if ( _timeAnimated > 0) {
            Invoke("Burst", Mathf.Clamp01(0.7f - (Time.time - _timeAnimated)));
        }
    }

    /// <summary>
    /// Sets the opacity of the background group and the button image together.
    /// </summary>
    public void SetAlpha(float alpha) {
        background.GetComponent<CanvasGroup>().alpha = alpha;
        buttonImage.color = buttonImage.color.WithAlpha(alpha);
    }

    public void DeactivateNow() {
        gameObject.SetActive(false);
        buttonImage.gameObject.SetActive(false);
    }
    /// <summary>
    /// Does nothing on an inactive object. Otherwise it clears isReady, fades over about a second,
    /// and drifts 60 to 80 units down and up to 10 sideways with a slight random tilt.
    /// </summary>
    public void Deactivate() {
        if (!gameObject.activeSelf) {
            return;
        }
        _isReady = false;
        GetComponent<Animator>().StopPlayback();
        StartCoroutine(background.GetComponent<CanvasGroup>().Fade(0, 1f));
        buttonImage.CrossFadeAlpha(0f, 0.4f, false);
        iTween.MoveTo(gameObject, new Hashtable {
			{ "position", transform.localPosition + new Vector3(UnityEngine.Random.Range(-10f, 10f), UnityEngine.Random.Range(-80f, -60f), 0f) },
			{ "time",  1.0f },
			{ "islocal" , true},
			{ "easetype",  iTween.EaseType.easeInCubic }
		});
        iTween.RotateBy(background.gameObject, new Hashtable {
			{ "amount",  new Vector3(0.0f, 0.0f, UnityEngine.Random.Range(-0.06f, 0.06f)) },
			{ "time",  1.0f },
			{ "islocal",  true},
			{ "easetype",  iTween.EaseType.easeInSine}
		});
    }
}
