/*
 * Scene singleton that owns an environment camera and caches a hint message found among its
 * children, including inactive ones. Awake hides the camera, so other code must set
 * IsCameraEnabled to show it.
 */
using UnityEngine;

public class RalraniaEnvironmentRig : MonoSingleton<RalraniaEnvironmentRig>
{
    /// <summary>
    /// The camera this rig owns.
    /// </summary>
    [SerializeField]
    private Camera _camera;

    /// <summary>
    /// The hint message cache for the rig.
    /// </summary>
    private RalraniaEnvironmentHintMessage _hintMessage;

    public bool IsCameraEnabled
    {
        get
        {
            // This reads activeSelf, so it can return true while a parent object is inactive and
            // the camera is not rendering.
            return _camera.gameObject.activeSelf;
        }
        set
        {
            _camera.gameObject.SetActive(value);
        }
    }

    public Camera RigCamera
    {
        get { return _camera; }
    }

    public RalraniaEnvironmentHintMessage HintMessage
    {
        get
        {
            if (_hintMessage == null)
            {
                _hintMessage = GetComponentInChildren<RalraniaEnvironmentHintMessage>(true);
            }
            return _hintMessage;
        }
    }

    private void Awake()
    {
        _hintMessage = GetComponentInChildren<RalraniaEnvironmentHintMessage>(true);
        IsCameraEnabled = false;
    }
}
