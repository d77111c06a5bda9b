/*
 * Turns mouse hover and left clicks on this object's collider into events, using a state machine
 * of None, Hovering and Clicking. Each frame, unless time is paused or there is no camera, it
 * casts a ray from the mouse through the main camera against this collider alone.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Collider))]
public class MouseEvents : MonoBehaviour {

    enum MouseState
    {
        None,
        Hovering,
        Clicking
    }

    Collider _collider;

    public UnityEvent onHoverStart;
    public UnityEvent onHoverEnd;
    public UnityEvent onClickDown;
    public UnityEvent onClickUp;

    MouseState _currentState = MouseState.None;
    Camera _cam;
    // Use this for initialization
    void Awake()
    {
        _collider = GetComponent<Collider>();
    }
    
    void Start ()
    {
        if (_cam == null)
        {
            _cam = Camera.main;
        }
    }

    void Update () {
        if(Time.timeScale <= Mathf.Epsilon)
        {
            return;
        }

        if (_cam == null) {
            return;
        }

        Ray r = _cam.ScreenPointToRay(Input.mousePosition);
        // In controller mode, any hover or click ends with a hover-end event and processing stops,
        // so an unfinished click never sends click-up.
        if (ControlModeManager.main.controlMode == ControlMode.Controller)
        {
            switch (_currentState)
            {
                case MouseState.Hovering:
                case MouseState.Clicking:
                    onHoverEnd.Invoke();
                    _currentState = MouseState.None;
                    break;
            }
            return;
        }

        RaycastHit hit = new RaycastHit();
        // A hit more than 1000 units away counts as a miss.
        if (_collider.Raycast(r, out hit, 1000f)) {

            // Only one transition happens per frame, so a press in the same frame that hovering
            // starts is not registered.
            switch (_currentState) { 
                case MouseState.None:
                    onHoverStart.Invoke();
                    _currentState = MouseState.Hovering;
                    break;
                case MouseState.Hovering:
                    if (Input.GetMouseButtonDown(0)) {
                        onClickDown.Invoke();
                        _currentState = MouseState.Clicking;
                    }
                    break;
                case MouseState.Clicking:
                    if (Input.GetMouseButtonUp(0)) {
                        onClickUp.Invoke();
                        _currentState = MouseState.Hovering;
                    }
                break;
            }

        } else if (_currentState != MouseState.None) {

            onHoverEnd.Invoke();
            _currentState = MouseState.None;

        }

    }
}
