/*
 * Moves a singleton journal camera between a list of shot anchor transforms. Each Advance takes
 * the next anchor in order, wrapping to the first, and places the given shot there. It then tweens
 * the camera 10 units toward negative z from that anchor while easing the orthographic size to fit
 * the shot's height. The first Advance after startup jumps instead of tweening. Reset only rewinds
 * the anchor index, and RemoveOldShots destroys every stored shot except the latest.
 */
using DG.Tweening;
using VelveZo.Core;
using System.Collections.Generic;
using UnityEngine;

public class JournalCamera : MonoSingleton<JournalCamera>
{
    // -----------------------------------------------------------
    [Header("Camera Movement")]
    public float movementTime;
    public AnimationCurve movementAnimationCurve;
    public Ease orthographicSizeEaseType = Ease.InOutQuad;

    [Space]
    public List<Transform> shotPositions = new List<Transform>();
    
    // -----------------------------------------------------------
    [Header("Internal References")]
    public JournalTransitionMask TransitionMask;

    // -----------------------------------------------------------
    private List<RalraniaJournalShot> _currentShots = new List<RalraniaJournalShot>();
    /// <summary>
    /// Starts at -1 so the first Advance increments it to anchor 0.
    /// </summary>
    private int _currentTransformIndex = -1;
    private RalraniaJournalShot _currentShot;
    private bool _started = false;
    private Camera _cameraRef;

    // ------------------------------------------------------------------------------------------------------------------------------
    // INTERFACE
    public Camera Camera
    {
        get
        {
            if (_cameraRef == null)
            {
                _cameraRef = GetComponentInChildren<Camera>();
            }
            return _cameraRef;
        }
    }

    public bool IsCameraEnabled
    {
        get
        {
            return Camera.gameObject.activeSelf;
        }
        set
        {
            Camera.gameObject.SetActive(value);
        }
    }

    public void RemoveOldShots()
    {
        // Stops before the last entry so the newest shot survives. Destroyed entries stay in the
        // list but compare equal to null in Unity, so later calls skip them.
        for(int j = 0; j < _currentShots.Count - 1; ++j)
        {
            if(_currentShots[j] != null)
                Destroy(_currentShots[j].gameObject);
        }
    }

    // ------------------------------------------------------------------------------------------------------------------------------
    // MAIN FUNCTION
    private void Awake()
    {
        // Requires at least one shot position; the camera is placed 10 units toward negative z
        // from the first anchor.
        Transform pos = shotPositions[0];

        // Immediately move camera to first position
        this.transform.position = pos.position - Vector3.forward * 10f;
    }

    public void Advance(RalraniaJournalShot shot)
    {
        if(shotPositions.Count == 0)
        {
            Debug.LogError("No shot positions available.");
        }

        _currentTransformIndex++;

        if(_currentTransformIndex >= shotPositions.Count)
        {
            Debug.LogWarning("Not enough shot positions. Returning to position 1.");
            _currentTransformIndex = 0;
        }

        Transform pos = shotPositions[_currentTransformIndex];

        _currentShot = shot;
        _currentShots.Add(shot);
        _currentShot.transform.position = pos.position;
        _currentShot.transform.rotation = pos.rotation;

        // Half the shot rect's world height: a height of 1080 at y scale 0.01 gives 5.4, so the
        // shot fills the view vertically. The first Advance ignores it and keeps the camera's
        // current size.
        float orthoSize = _currentShot.GetComponent<RectTransform>().rect.height * _currentShot.transform.localScale.y / 2f;

        if(!_started)
        {
            // Immediately move the camera to the correct position
            this.transform.position = pos.position - Vector3.forward * 10f;
            _started = true;
        }
        else
        {
            MoveCameraTo(pos, orthoSize);
        }
    }

    public void Reset()
    {
        // Leaves _started true and the stored shots in place, so the next Advance tweens to anchor
        // 0 instead of jumping.
        _currentTransformIndex = -1;
    }

    private void MoveCameraTo(Transform pos, float orthoSize)
    {
        Vector3 endPos = pos.position - Vector3.forward * 10f;

        this.transform.DOMove(endPos, movementTime).SetEase(movementAnimationCurve);
        Camera.DOOrthoSize(orthoSize, movementTime).SetEase(orthographicSizeEaseType);
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        for(int i = 0; i < shotPositions.Count - 1; ++i)
        {
            GizmoUtil.DrawArrow(shotPositions[i].position, shotPositions[i + 1].position);
        }        
    }
}
