/*
 * Shows one chapter as a tappable card. Init fills in the chapter's reference and title, shows a
 * spinner and requests the header sprite. When the sprite arrives, the card swaps its default
 * image for the header. A tap hands the stored chapter data back through the callback given to
 * Init.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using VelveZo.InAppPurchases;
using Ralrania;
using Ralrania.PlayFabInterface;

public class UINextChapterSelector: MonoBehaviour
{
    [Header("Internal References")]
    public UILoadingSpinner LoadingSpinner;
    public Image HeaderImage;
    public Image DefaultImage;
    public Text TitleText;
    public Text ReferenceText;
    public Button LoadButton;

    public RectTransform PlaySymbolParent;
    public Image PlaySymbol;

    public RectTransform TicketSymbol;

    private RalraniaChapterPlayData _chapterData;
    private Action<RalraniaChapterPlayData> _onTappedCallback;

    /// <summary>
    /// Until Init runs, the button stays disabled, so a tap cannot reach the callback without
    /// chapter data.
    /// </summary>
    private void Awake()
    {
        LoadingSpinner.Hide();
        LoadButton.interactable = false;
        HeaderImage.gameObject.SetActive(false);
        DefaultImage.gameObject.SetActive(true);

        LoadButton.onClick.AddListener(OnButtonTapped);
    }

    public void Init(RalraniaChapterPlayData chapterData, Action<RalraniaChapterPlayData> onTappedCallback, bool showTicketSymbol = false)
    {
        LoadingSpinner.Show();
        // The play symbol starts hidden at zero scale and only grows in once the header has
        // arrived.
        PlaySymbol.transform.localScale = Vector3.zero;

        ReferenceText.text = chapterData.chapterObject.FullChapterReference;
        TitleText.text = chapterData.chapterObject.Title;

        HeaderImage.gameObject.SetActive(false);
        DefaultImage.gameObject.SetActive(true);

        _chapterData = chapterData;
        _chapterData.chapterObject.RequestHeader(OnHeaderLoaded);
        LoadButton.interactable = true;

        _onTappedCallback = onTappedCallback;

        if(TicketSymbol != null)
        {
            TicketSymbol.gameObject.SetActive(showTicketSymbol);
        }
    }

    private void OnHeaderLoaded(Sprite sprite)
    {
        // Unity's overloaded null check catches a header that arrives after this card's image has
        // been destroyed, so a late callback does nothing.
        if(HeaderImage != null)
        {
            HeaderImage.sprite = sprite;
            LoadingSpinner.Hide();
            // OutBack overshoots slightly past full size before settling, over 0.2 seconds.
            PlaySymbol.transform.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack);
            HeaderImage.gameObject.SetActive(true);
            DefaultImage.gameObject.SetActive(false);
        }
    }

    private void OnButtonTapped()
    {
        if(_onTappedCallback != null)
        {
            _onTappedCallback(_chapterData);
        }
    }
}
