using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using InControl;

/// <summary>
/// A UI group that makes it easier to transition between categories
/// </summary>
public class UIGroup : MonoBehaviour
{
    public GameObject defaultButton, backupDefault;

    public float enableTime = 0.25f, disableTime = 0.25f;

    GameObject _lastSelected;

    EventSystem _events;
    CanvasGroup _cGroup;

    private void Awake()
    {
        _events = GetComponentInParent<EventSystem>();
        _cGroup = GetComponent<CanvasGroup>();
    }

    /// <summary>
    /// Enable or disable the group
    /// </summary>
    /// <param name="on">Should the group turn on</param>
    public void Enable(bool on)
    {
        // Cancels the fade and the pending deactivation or selection of the previous call.
        StopAllCoroutines();

        if (on)
        {
            // Enable a hidden/grayed out object
            GetComponent<CanvasGroup>().alpha = 0f;
            
            gameObject.SetActive(true);
        }
        else
        {
            // Deactivation waits out the fade so the fade-out stays visible.
            this.InvokeUnscaled("DisableObject", disableTime);
        }

        // Fade in the group. Can't use the DOTween one because it doesn't ignore time scale.
        StartCoroutine(_cGroup.FadeUnscaled(on ? 1f : 0f, on ? enableTime : disableTime));

        if (on)
        {
            // Selection waits for the fade to finish. Update also skips any auto-selection while
            // alpha is below 1.
            this.InvokeUnscaled("SetDefaultItem", enableTime);
        }
    }

    private void Update()
    {
        if (_events == null)
        {
            return;
        }

        if (defaultButton == null)
        {
            return;
        }

        if (_cGroup != null && _cGroup.alpha < 1f)
        {
            return;
        }

        if (_events.currentSelectedGameObject == null || !_events.currentSelectedGameObject.activeInHierarchy)
        {
            // Selection is only restored on a d-pad press, so mouse use does not create a
            // highlight.
            if (InputManager.ActiveDevice != null && InputManager.ActiveDevice.DPad.IsPressed)
            {
                // Priority order is the last item selected in this group, then the default button,
                // then the backup.
                GameObject selObj = _lastSelected != null && _lastSelected.activeInHierarchy ? _lastSelected : defaultButton;

                if (selObj == null || !selObj.activeInHierarchy)
                {
                    selObj = backupDefault;
                }

                _events.SetSelectedGameObject(selObj);

                Debug.Log("UIGroup selecting " + selObj + " since nothing was selected", gameObject);
            }
        }
        else if (_events.currentSelectedGameObject != null)
        {
            // Only remembers selections whose nearest UIGroup is this one.
            if (_events.currentSelectedGameObject.GetComponentInParent<UIGroup>() == this && _events.currentSelectedGameObject.activeInHierarchy)
            {
                _lastSelected = _events.currentSelectedGameObject;
            }
        }
    }

    /// <summary>
    /// Set an item in the group to show enabled
    /// </summary>
    /// <param name="item">The item to enable</param>
    public void SetItemEnabled(string item)
    {
        SendMessage("EnableItem", item);
    }

    /// <summary>
    /// Wait until the enable animation is over to set the default
    /// </summary>
    public void SetDefaultItem()
    {
        // Overrides the selection only when nothing active is selected or the selection belongs to
        // another group.
        if (_events.currentSelectedGameObject == null || !_events.currentSelectedGameObject.activeInHierarchy || _events.currentSelectedGameObject.GetComponentInParent<UIGroup>() != this)
        {
            // Only set the default to the first item!
            if (defaultButton != null)
            {
                // Suppresses the select sound for this code-driven selection. The flag is reset
                // right after.
                ButtonAudio.dontPlayNextSelect = true;

                if (defaultButton.activeInHierarchy)
                {
                    _events.SetSelectedGameObject(defaultButton);
                }
                else
                {
                    _events.SetSelectedGameObject(backupDefault);
                }

                ButtonAudio.dontPlayNextSelect = false;
            }
        }
    }

    private void DisableObject()
    {
        gameObject.SetActive(false);
    }
}
