using System.Collections;
using UnityEngine;

/// <summary>
/// Pans this object along x by dragging the mouse or the first finger, within MinX..MaxX. A press
/// counts as a drag once it has moved DragThreshold pixels.
/// </summary>
public class CameraPanning : MonoBehaviour
{
    public Camera PanCamera;
    public float MinX = -10;
    public float MaxX = 10;
    public float DragThreshold = 10;
    public float PanSpeed = 10;

    bool _isPanningEnabled = true;
    bool _isPressed;
    bool _isDragging;
    Vector3 _pressPosition;
    Vector3 _lastPosition;

    public bool IsDragging
    {
        get { return _isDragging; }
    }

    public bool IsPanningEnabled
    {
        get { return _isPanningEnabled; }
        set { _isPanningEnabled = value; }
    }

    void Update()
    {
        bool pressed = Input.touchCount > 0 || Input.GetMouseButton(0);
        Vector3 screenPosition = Input.touchCount > 0 ? (Vector3)Input.touches[0].position : Input.mousePosition;
        if (!pressed || !_isPanningEnabled)
        {
            _isPressed = false;
            _isDragging = false;
            return;
        }

        if (!_isPressed)
        {
            _isPressed = true;
            _pressPosition = screenPosition;
        }
        else if (!_isDragging && (screenPosition - _pressPosition).magnitude >= DragThreshold)
        {
            _isDragging = true;
        }

        if (_isDragging)
        {
            // The world point under the pointer stays under it.
            float worldDelta = PanCamera.ScreenToWorldPoint(screenPosition).x - PanCamera.ScreenToWorldPoint(_lastPosition).x;
            SetX(transform.position.x - worldDelta);
        }
        _lastPosition = screenPosition;
    }

    /// <summary>
    /// Moves to x (clamped) at PanSpeed units per second; ends when it is there.
    /// </summary>
    public IEnumerator PanToXPosition(float x)
    {
        x = Mathf.Clamp(x, MinX, MaxX);
        while (transform.position.x != x)
        {
            SetX(Mathf.MoveTowards(transform.position.x, x, PanSpeed * Time.deltaTime));
            yield return null;
        }
    }

    void SetX(float x)
    {
        Vector3 position = transform.position;
        position.x = Mathf.Clamp(x, MinX, MaxX);
        transform.position = position;
    }
}
