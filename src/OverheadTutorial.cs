/*
 * Shows a tutorial animation above its object on a separate UI instance, choosing the animation
 * for the current control scheme. Start spawns the UI hidden and transparent. LateUpdate keeps it
 * above the object, scaled by the main camera's orthographic size. A control mode change replays
 * the current tutorial so the prompt switches scheme.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class TutorialEntry {
    public string id = string.Empty;
    public string keyboardAnimation = string.Empty;
    public string xboxAnimation = string.Empty;
}

public class OverheadTutorial : MonoBehaviour {

    public Animator tutorialUIPrefab;
    public List<TutorialEntry> tutorials = new List<TutorialEntry>();
    Animator _tutorialUI;
    /// <summary>
    /// Fraction of the orthographic size used to lift the UI. With size 5 and 0.25, the UI sits
    /// 1.25 units up and 10 units along negative z, at scale 0.005.
    /// </summary>
    float _height = 0.25f;
    string _currentTutorialID = string.Empty;
    // Use this for initialization
    void Start() {
        _tutorialUI = Instantiate(tutorialUIPrefab);
        _tutorialUI.gameObject.SetActive(false);
        _tutorialUI.GetComponent<CanvasGroup>().alpha = 0.0f;
    }
    void OnEnable() {
        ControlModeManager.main.onModeChanged += OnControlModeChanged;
    }

    void OnDisable() {
        ControlModeManager.main.onModeChanged -= OnControlModeChanged;
    }

    void LateUpdate() {
        if(Camera.main != null) {
            _tutorialUI.transform.position = transform.position + Vector3.up * _height * Camera.main.orthographicSize - Vector3.forward * 10.0f;
            _tutorialUI.transform.localScale = Vector3.one * Camera.main.orthographicSize * 0.001f;
        }
    }

    public void TriggerTutorial(string tutorialID, float height = 0.25f) {
        // An ID with no matching entry is played as the state name itself.
        string animName = tutorialID;
        if(!_tutorialUI.gameObject.activeSelf) {
            _tutorialUI.gameObject.SetActive(true);
        }
        foreach(TutorialEntry entry in tutorials) {
            if(entry.id == tutorialID) {
                // Xbox One always uses the Xbox animation. On other platforms, keyboard mode uses
                // the keyboard animation and any other mode uses the Xbox one.
                if(Application.platform == RuntimePlatform.XboxOne) {
                    animName = entry.xboxAnimation;
                } else {
                    if(ControlModeManager.main.controlMode == ControlMode.KeyboardMouse) {
                        animName = entry.keyboardAnimation;
                    } else {
                        animName = entry.xboxAnimation;
                    }
                }
                break;
            }
        }
        _currentTutorialID = tutorialID;
        _height = height;
        _tutorialUI.CrossFade(animName, 0.0f);
        _tutorialUI.SetBool("on", true);
    }

    public void EndTutorial() {
        _tutorialUI.SetBool("on", false);
    }

    public void OnControlModeChanged(ControlMode newMode) {
        // OnEnable subscribes before Start creates the UI, so an early mode change has to be
        // skipped.
        if(_tutorialUI == null) {
            return;
        }
        // Replays only while the tutorial is shown, which the animator's "on" flag tracks.
        if(_tutorialUI.GetBool("on")) {
            TriggerTutorial(_currentTutorialID, _height);
        }
    }
}
