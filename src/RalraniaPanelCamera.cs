using UnityEngine;

/// <summary>
/// The camera that renders shots, made from Resources "PanelCamera" the first time a panel shows.
/// </summary>
public class RalraniaPanelCamera : MonoSingleton<RalraniaPanelCamera>
{
    [SerializeField]
    private Camera _camera;

    public bool IsCameraEnabled
    {
        get
        {
            return _camera.gameObject.activeSelf;
        }
        set
        {
            _camera.gameObject.SetActive(value);
        }
    }
}
