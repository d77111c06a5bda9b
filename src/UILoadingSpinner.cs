/*
 * Shows and hides a spinner by scale. Show waits AppearDelay and then pops it in. Hide cancels any
 * pending pop and snaps the scale to zero.
 */
using DG.Tweening;
using UnityEngine;

public class UILoadingSpinner : MonoBehaviour
{
    public float AppearDelay;

    private Sequence _spinnerSequence;
    private bool _isVisible;

    private void Awake ()
    {
        transform.localScale = Vector3.zero;
    }

    public void Show ()
    {
        // Repeated Show calls while visible don't restart the delay.
        if (!_isVisible)
        {
            transform.localScale = Vector3.zero;

            if (_spinnerSequence != null)
            {
                _spinnerSequence.Kill (false);
            }

            _spinnerSequence = DOTween.Sequence ();
            _spinnerSequence.AppendInterval (AppearDelay);
            _spinnerSequence.Append (transform.DOScale (Vector3.one, 0.3f).SetEase (Ease.OutBack));
            _isVisible = true;
        }
    }

    public void Hide ()
    {
        // Killing without completing means a Hide during the delay keeps the spinner from ever
        // appearing.
        if (_spinnerSequence != null)
        {
            _spinnerSequence.Kill (false);
        }

        transform.localScale = Vector3.zero;
        _isVisible = false;
    }
}
