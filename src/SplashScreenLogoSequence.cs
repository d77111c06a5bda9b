/*
 * Tells registered listeners when a splash sequence has finished and then removes its own object,
 * either at once or after fading its canvas group out. Listeners added before SequenceComplete
 * wait in one combined delegate, and later ones fire immediately. In the editor, Start completes
 * and destroys the object on the first frame.
 */
using System;
using DG.Tweening;
using VelveZo.Core;
using UnityEngine;
using UnityEngine.UI;

public class SplashScreenLogoSequence : MonoBehaviour
{
    [Header("Internal Refernces")]
    public Animator SplashScreenAnimator;
    public Image LogoImage;
    public CanvasGroup MainCanvasGroup;

    private bool _sequenceCompleted = false;
    private Action _onSequenceCompleteCallbacks;

    private void Start()
    {
        if (Application.isEditor)
        {
            SequenceComplete();
            Destroy(gameObject);
        }
    }

    public void RegisterCompleteCallback(Action callback)
    {
        if (_sequenceCompleted)
        {
            ActionHelper.FireAction(callback);
        }
        else
        {
            _onSequenceCompleteCallbacks += callback;    
        }
    }

    public void SequenceComplete()
    {
        _sequenceCompleted = true;

        ActionHelper.FireAction(_onSequenceCompleteCallbacks);
        // Clearing the delegate after firing keeps a second SequenceComplete call from running the
        // same listeners again.
        _onSequenceCompleteCallbacks = null;
    }

    public void DestroyAfterFade()
    {
        if (MainCanvasGroup)
        {
            MainCanvasGroup.DOFade(0f, 0.2f).SetEase(Ease.InOutQuad).OnComplete(() =>
            {
                Destroy(gameObject);
            });
        }
        else
        {
            DestroyImmediately();
        }
    }

    public void DestroyImmediately()
    {
        Destroy(gameObject);
    }
}
