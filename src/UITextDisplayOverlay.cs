/*
 * Shows a block of text in a modal window, with the first line as the title and the rest as the
 * message. Awake records the scrim's color and shrinks the window. ShowMenu fades the scrim in and
 * scales the window up, and HideMenu reverses both, so the close controls work only between the
 * end of the show animation and the start of hiding.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UITextDisplayOverlay : UIOverlayMenu
{
    [Header("Internal References")]
    public Image Scrim;
    public Button ScrimButton;
    public RectTransform Window;

    [Space]
    public Button CloseButton;

    [Space]
    public Text TitleText;

    public Text MessageText;

    private Color _scrimHiddenColor;
    private Color _scrimColor;

    private void Awake()
    {
        // The hidden color is the scrim's own color with alpha 0, so showing and hiding change
        // only transparency.
        _scrimColor = Scrim.color;
        _scrimHiddenColor = _scrimColor;
        _scrimHiddenColor.a = 0f;

        Window.transform.localScale = Vector3.zero;

        CloseButton.onClick.AddListener(() => { CloseMenu(); });
        ScrimButton.onClick.AddListener(() => { CloseMenu(); });
    }

    public void Init(string text)
    {
        System.IO.StringReader reader = new System.IO.StringReader(text);

        // ReadLine stops at the first line break, so "Title\nBody" gives "Title" and "Body", and
        // an empty string gives a null title and an empty message.
        TitleText.text = reader.ReadLine();
        MessageText.text = reader.ReadToEnd();
    }

    public override void ShowMenu(Action onShowCompleteCallback = null)
    {
        Sequence showSequence = DOTween.Sequence();
        showSequence.Insert(0, Scrim.DOColor(_scrimColor, 0.2f));
        showSequence.Insert(0, Window.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack));
        showSequence.OnComplete(() =>
        {
            if (onShowCompleteCallback != null)
            {
                onShowCompleteCallback();
            }

            CloseButton.interactable = true;
            ScrimButton.interactable = true;
        });
    }

    public override void HideMenu(Action onHideCompleteCallback = null)
    {
        CloseButton.interactable = false;
        ScrimButton.interactable = false;

        Sequence hideSequence = DOTween.Sequence();
        hideSequence.Insert(0, Scrim.DOColor(_scrimHiddenColor, 0.2f));
        hideSequence.Insert(0, Window.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InBack));
        hideSequence.OnComplete(() =>
        {
            if (onHideCompleteCallback != null)
            {
                onHideCompleteCallback();
            }
        });
    }
}
