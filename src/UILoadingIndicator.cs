/*
 * Spinning indicator that starts at scale zero. It grows or shrinks as
 * RalraniaGameInstance.current raises scene-loading begin and end events.
 */
using DG.Tweening;
using UnityEngine;

public class UILoadingIndicator : MonoBehaviour
{
    public float RotationSpeed = 10f;

    void Start ()
    {
        transform.localScale = Vector3.zero;

        RalraniaGameInstance.current.OnSceneLoadingBegin += OnSceneLoadBegin;
        RalraniaGameInstance.current.OnSceneLoadingEnd += OnSceneLoadEnd;
    }

    /// <summary>
    /// Unsubscribes so the shared instance doesn't call back into a destroyed indicator.
    /// </summary>
    void OnDestroy ()
    {
        RalraniaGameInstance.current.OnSceneLoadingBegin -= OnSceneLoadBegin;
        RalraniaGameInstance.current.OnSceneLoadingEnd -= OnSceneLoadEnd;
    }

    void Update ()
    {
        // Rotates RotationSpeed degrees per second, scaled by frame time.
        transform.Rotate (Vector3.back, RotationSpeed * Time.deltaTime, Space.Self);
    }

    void OnSceneLoadBegin ()
    {
        transform.DOScale (Vector3.one, 0.3f).SetEase (Ease.OutBack);
    }

    void OnSceneLoadEnd ()
    {
        transform.DOScale (Vector3.zero, 0.3f).SetEase (Ease.InBack);
    }
}
