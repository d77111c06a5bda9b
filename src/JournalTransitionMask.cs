/*
 * Drives a transition mask by tweening the _Progress float of this Image's own material copy; Show
 * ends at 0 and Hide at 1. Show and Hide animate between the two with DOTween and play a
 * transition sound when a game instance exists. They flip _isShowing at once rather than on
 * completion, so a repeat call in the same direction only runs its callback. Any new transition
 * completes the running tween first.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class JournalTransitionMask : MonoBehaviour
{
    // --------------------------------------------------------------
    [Range(0.0f, 1.0f)]
    public float Amount = 1.0f;
    public float HideEffectTime = 1.0f;
    public float ShowEffectTime = 1.0f;

    // --------------------------------------------------------------
    Image _image;
    Tween _currentTween = null;
    bool _isShowing;

    // --------------------------------------------------------------
    void Awake()
    {
        _isShowing = false;
        // This call also fills _image through GetImage, which the material clone below depends on.
        SetTransitionAmount(1.0f);

        // Create a new instance of the material to avoid modifying the project asset.
        _image.material = new Material(_image.material);
        _image.material.name += "(Clone)";
    }

    // --------------------------------------------------------------
    #region API

    public void ShowImmediate()
    {
        if(_currentTween != null)
        {
            // Kill(true) jumps the tween to its end, so a pending onComplete from an earlier Show
            // or Hide still fires before the mask is set.
            _currentTween.Kill(true);
        }

        SetTransitionAmount(0.0f);
        _isShowing = true;
    }    
    public void Show(Action onComplete = null)
    {
        if(!_isShowing)
        {
            if (RalraniaGameInstance.current != null)
                RalraniaGameInstance.current.PlaySFX(RalraniaCommonAudio.Instance.JournalTransition, 0.25f);

            if (_currentTween != null)
            {
                _currentTween.Kill(true);
            }

            // Material uses 0 - 1 range for opacity
            _currentTween = DOVirtual.Float(1.0f, 0.0f, ShowEffectTime, (float newValue) =>
            {
                SetTransitionAmount(newValue);
            }).OnComplete(() =>
            {
                if(onComplete != null)
                    onComplete();
            });

            // Set before the tween ends, so a Hide during the fade sees the mask as shown and
            // reverses it.
            _isShowing = true;
        }
        else
        {
            if(onComplete != null)
                onComplete();
        }
    }

    public void HideImmediate()
    {
        if(_currentTween != null)
        {
            _currentTween.Kill(true);
        }

        SetTransitionAmount(1.0f);
        _isShowing = false;
    }
    public void Hide(Action onComplete = null)
    {
        if(_isShowing)
        {
            if (RalraniaGameInstance.current != null)
                RalraniaGameInstance.current.PlaySFX(RalraniaCommonAudio.Instance.JournalTransition, 0.25f);

            if (_currentTween != null)
            {
                _currentTween.Kill(true);
            }

            // Material uses 0 - 1 range for opacity
            _currentTween = DOVirtual.Float(0.0f, 1.0f, HideEffectTime, (float newValue) =>
            {
                SetTransitionAmount(newValue);
            }).OnComplete(() =>
            {
                if(onComplete != null)
                    onComplete();
            });


            _isShowing = false;
        }
        else
        {
            if (onComplete != null)
                onComplete();
        }
    }

    /// <summary>
    /// Keeps the public Amount field matching the value written to the material.
    /// </summary>
    void SetTransitionAmount(float amount)
    {
        GetImage();
        Amount = amount;
        _image.material.SetFloat("_Progress", Amount);
    }

    #endregion

    // --------------------------------------------------------------
    void GetImage()
    {
        if(_image == null)
        {
            _image = GetComponent<Image>();
        }
    }

}
