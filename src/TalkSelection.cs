/*
 * Runs a choice among up to three TalkOption buttons. InitiateChoice enables each non-empty option
 * with a staggered delay and may start a time limit; Update counts that down, fading the group,
 * and falls back to SelectElse when it runs out. The Select methods accept the first valid pick,
 * animate that button and send the others away. SelectElse and End destroy the object four seconds
 * later.
 */
using UnityEngine;

public class TalkSelection : MonoBehaviour {
    public TalkOption leftButton;
    public TalkOption topButton;
    public TalkOption rightButton;

    public Transform pivotPoint;

    SelectedChoice _selected;

    /// <summary>
    /// -1 means no time limit, because Update only counts down while _timeLeft is positive.
    /// </summary>
    float _timeLeft = -1;
    float _totalTime = -1;

    private void Update() {
        if (_timeLeft>0 && _selected == SelectedChoice.None) {
            _timeLeft -= Time.deltaTime;
            // Fades on the remaining fraction r as alpha = 1 - (1 - r)^3, so with half the time
            // left alpha is 0.875, and it drops fast near the end.
            var percent = 1 - Mathf.Pow(1 - Mathf.Clamp01(_timeLeft / _totalTime), 3f);
            GetComponent<CanvasGroup>().alpha = percent;
            if (_timeLeft <= 0) {
                SelectElse();
            }
        }
    }

    /// <summary>
    /// Follows the pivot and copies the main camera's facing each frame.
    /// </summary>
    void LateUpdate() {
        if (pivotPoint != null) {
            transform.position = pivotPoint.position;
        }
        var currentCam = Camera.main;
        if (currentCam != null) {
            transform.rotation = Quaternion.LookRotation(currentCam.transform.forward);
        }
        
    }

    public SelectedChoice selected { get { return _selected; } }

    public void Disperse() {
        topButton.Disperse();
        leftButton.Disperse();
        rightButton.Disperse();
    }

    public void Condense() {
        topButton.Condense();
        leftButton.Condense();
        rightButton.Condense();
    }

    /// <summary>
    /// Null or empty choices deactivate their button at once. Others are trimmed and appear in
    /// order: left at once, right after 0.15 s, top after 0.3 s.
    /// </summary>
    public void InitiateChoice(string leftChoice, string rightChoice = "", string topChoice = "", float timeLimit = -1) {
        _timeLeft = timeLimit;
        _totalTime = timeLimit;
        if (pivotPoint != null) {
            var screenPoint = Camera.main.WorldToScreenPoint(pivotPoint.position);
            transform.position = new Vector3(screenPoint.x, screenPoint.y, 0);
        }
        if (leftChoice != string.Empty && leftChoice != null) {
            leftButton.EnableWithText(leftChoice.Trim(), 0f);
        }
        else {
            leftButton.DeactivateNow();
        }
        if (topChoice != string.Empty && topChoice != null) {
            topButton.EnableWithText(topChoice.Trim(), 0.3f);
        }
        else {
            topButton.DeactivateNow();
        }
        if (rightChoice != string.Empty && rightChoice != null) {
            rightButton.EnableWithText(rightChoice.Trim(), 0.15f);
        }
        else {
            rightButton.DeactivateNow();
        }
    }

    public void Cancel() {
        if (_selected == SelectedChoice.None) {
            SelectElse();
        }
    }

    /// <summary>
    /// Unlike Cancel, this sets Else regardless of an earlier pick.
    /// </summary>
    public void SelectElse() {
        _selected = SelectedChoice.Else;
        rightButton.Deactivate();
        topButton.Deactivate();
        leftButton.Deactivate();
        Destroy(gameObject, 4f);
    }

    public void SelectLeft() {
        // Accepted only when the option has finished appearing, nothing is picked yet, and the
        // game is not paused. The losing buttons take the group's current alpha before it resets
        // to 1, so they keep their faded look.
        if (leftButton.isReady && _selected == SelectedChoice.None && Time.timeScale > Mathf.Epsilon) {
            _selected = SelectedChoice.Left;
            rightButton.SetAlpha(GetComponent<CanvasGroup>().alpha);
            topButton.SetAlpha(GetComponent<CanvasGroup>().alpha);
            rightButton.Deactivate();
            topButton.Deactivate();
            leftButton.Animate();
            GetComponent<CanvasGroup>().alpha = 1f;
        }
    }

    public void SelectRight() {
        if (rightButton.isReady && _selected == SelectedChoice.None && Time.timeScale > Mathf.Epsilon) {
            _selected = SelectedChoice.Right;
            leftButton.SetAlpha(GetComponent<CanvasGroup>().alpha);
            topButton.SetAlpha(GetComponent<CanvasGroup>().alpha);
            leftButton.Deactivate();
            topButton.Deactivate();
            rightButton.Animate();
            GetComponent<CanvasGroup>().alpha = 1f;
        }
    }

    public void SelectTop() {
        if (topButton.isReady && _selected == SelectedChoice.None && Time.timeScale > Mathf.Epsilon) {
            _selected = SelectedChoice.Top;
            rightButton.SetAlpha(GetComponent<CanvasGroup>().alpha);
            leftButton.SetAlpha(GetComponent<CanvasGroup>().alpha);
            rightButton.Deactivate();
            leftButton.Deactivate();
            topButton.Animate();
            GetComponent<CanvasGroup>().alpha = 1f;
        }
    }

    /// <summary>
    /// AnimateOut acts only on a button that ran Animate, so only the chosen option's background
    /// bursts.
    /// </summary>
    public void End() {
        if (this != null && gameObject != null) {
            Destroy(gameObject, 4f);
        }
        topButton.AnimateOut();
        rightButton.AnimateOut();
        leftButton.AnimateOut();
    }
}

/// <summary>
/// None until a pick is made; Else covers timeout, Cancel and SelectElse.
/// </summary>
public enum SelectedChoice { None, Left, Right, Top, Else }
