/*
 * Shows a chapter's details in a modal window and, when the header is tapped, spends any tickets
 * the chapter requires before starting play. Init fills the texts, requests the header image,
 * builds one achievement row per achievement and sets up the locked or playable state. Init must
 * run before ShowMenu, because it makes the scrim transparent and shrinks the window to zero.
 * Tapping the header disables the controls and consumes tickets if any are needed. On success it
 * unlocks and saves the chapter, logs an event and calls the play callback after a delay. On
 * failure it re-enables the controls and opens the store through the main menu.
 */
using System.Collections;
using Ralrania.Purchasing;
using DG.Tweening;
using VelveZo.Save;
using System;
using System.Collections.Generic;
using Ralrania.Core;
using VelveZo.Core;
using VelveZo.Core.GameInstancing;
using UnityEngine;
using UnityEngine.UI;

public class UISynopsisOverlay : UIOverlayMenu
{
    public Color ScrimColor;
    public string AchievementModeWarningTitle;

    [TextArea]
    public string AchivementModeWarningMessage;

    public string AchivementModeConfirmationButton;
    public string AchievementModeWarningCancelButton;

    [Header("External References")]
    public Material LockedMaterial;

    [Header("Internal References")]
    public Image Scrim;
    public Button ScrimButton;
    public RectTransform Window;
    public RectTransform TicketCounterHolder;

    [Space]
    public Image DefaultImage;
    public Image HeaderImage;
    public Text TitleText;
    public Text ReferenceText;
    public Text DescriptionText;

    [Space]
    public Button HeaderButton;

    [Space]
    public Button CloseButton;

    [Space]
    public RectTransform PlayImage;
    public RectTransform TicketImage;
    public UILoadingSpinner LoadingSpinnner;

    [Space]
    public UIAchievementItem AchievementItemObject;
    public RectTransform AchievementParent;

    [Space]
    public UITicketCounter TicketCounter;

    [Header("Loading")]
    public float LoadingSymbolRotationSpeed;
    public float LoadingSymbolAppearDelay;

    private Color _scrimHiddenColor;
    /// <summary>
    /// These stay -1 until Init copies the indices, and they are used only for the logged chapter
    /// number.
    /// </summary>
    private int _episodeIndex = -1;
    private int _chapterIndex = -1;

    private RalraniaChapter _chapter;
    /// <summary>
    /// Supplied by Init and called to start the chapter, after the achievement-mode warning is
    /// accepted when that warning applies.
    /// </summary>
    private Action _playCallback;
    private bool _isLocked;

    private void Awake()
    {
        // Init applies this transparent copy of ScrimColor, so ShowMenu fades the scrim in from
        // nothing.
        _scrimHiddenColor = ScrimColor;
        _scrimHiddenColor.a = 0f;

        // The default image shows until OnHeaderLoaded swaps in the loaded sprite.
        HeaderImage.gameObject.SetActive(false);
        DefaultImage.gameObject.SetActive(true);

        LoadingSpinnner.Hide();
    }

    public override void ShowMenu(Action onShowCompleteCallback = null)
    {
        Sequence showSequence = DOTween.Sequence();
        showSequence.Insert(0, Scrim.DOColor(ScrimColor, 0.2f));
        showSequence.Insert(0, Window.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack));
        showSequence.OnComplete(() =>
        {
            if (onShowCompleteCallback != null)
            {
                onShowCompleteCallback();
            }

            ScrimButton.interactable = true;
        });
    }

    public override void HideMenu(Action onHideCompleteCallback = null)
    {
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

    public void Init(RalraniaChapterPlayData playData, bool isLocked, Action callback)
    {
        _chapter = playData.chapterObject;
        _episodeIndex = playData.episodeIndex;
        _chapterIndex = playData.chapterIndex;
        _playCallback = callback;

        name = string.Format("Synopsis: {0}", _chapter.Title);
        
        ReferenceText.text = _chapter.FullChapterReference;
        TitleText.text = _chapter.Title;
        DescriptionText.text = _chapter.Description;

        // The header loads asynchronously; OnHeaderLoaded checks HeaderImage, so a callback that
        // arrives after the image is destroyed changes nothing.
        playData.chapterObject.RequestHeader(OnHeaderLoaded);

        // The ticket icon appears only when starting the chapter costs at least one ticket.
        TicketImage.gameObject.SetActive(GetTicketsRequiredToStart() != 0);

        for (int i = 0; i < playData.chapterObject.Achievements.Count; ++i)
        {
            RalraniaAchievement achievement = playData.chapterObject.Achievements[i];

            UIAchievementItem achievementItem = Instantiate(AchievementItemObject);
            // The loop index i is also the key used to look up each achievement's unlocked state.
            achievementItem.Init(achievement.Description, playData.IsAchievementUnlocked(i));
            achievementItem.transform.SetParent(AchievementParent, false);
        }

        // The template row is hidden after the clones are made, so the clones stay active.
        AchievementItemObject.gameObject.SetActive(false);

        Scrim.color = _scrimHiddenColor;

        Window.transform.localScale = Vector3.zero;

        _isLocked = isLocked;

        // A locked chapter gets the locked material, a non-interactable header, no play icon and
        // no click listener.
        if (_isLocked)
        {
            HeaderImage.material = LockedMaterial;
            HeaderButton.interactable = false;

            PlayImage.gameObject.SetActive(false);
        }
        else
        {
            PlayImage.gameObject.SetActive(true);
            // An unlocked chapter starts loading when the header is clicked.
            HeaderButton.onClick.AddListener(LoadChapter);
        }
        
        gameObject.SetActive(true);
    }

    public void OnHeaderLoaded(Sprite sprite)
    {
        if (HeaderImage != null)
        {
            HeaderImage.sprite = sprite;

            HeaderImage.gameObject.SetActive(true);
            DefaultImage.gameObject.SetActive(false);
        }
    }

    public void CloseButtonPressed()
    {
        HideMenu(() =>
        {
            // OnMenuHideSelf is raised only after the hide animation has finished.
            if (OnMenuHideSelf != null)
            {
                OnMenuHideSelf();
            }
        });
    }

    public void LoadChapter()
    {
        StartCoroutine(ConsumeTicketAndPlayRoutine());
    }

    private IEnumerator ConsumeTicketAndPlayRoutine()
    {
        // The controls are disabled first, so the chapter cannot be started again while tickets
        // are being consumed.
        CloseButton.interactable = false;
        ScrimButton.interactable = false;
        HeaderButton.interactable = false;

        RalraniaGameController ralrania = GameManager.main.gameController as RalraniaGameController;
        uint ticketsRequired = GetTicketsRequiredToStart();

        // A paid chapter continues in TicketConsumeCallback, and a free one waits 0.4 s and plays
        // directly.
        if (ticketsRequired > 0)
        {
            ralrania.purchasingManager.ConsumeTickets(ticketsRequired, TicketConsumeCallback);
        }
        else
        {
            yield return StartCoroutine(WaitAndThenPlay(0.4f));
        }
    }

    private IEnumerator WaitAndThenPlay(float time)
    {
        yield return new WaitForSeconds(time);

        PlayChapter();
    }

    private void TicketConsumeCallback(bool success)
    {
        if (success)
        {
            // A FindObjectOfType result is not null-checked here, so a RalraniaMainMenu is
            // expected in the scene.
            RalraniaMainMenu mainMenu = FindObjectOfType<RalraniaMainMenu>();
            // Refreshes the main menu's counter so that it shows the spent tickets.
            mainMenu.TicketCounter.UpdateTicketCounter();

            // The ticket icon's Animation plays only if one is attached.
            Animation animation = TicketImage.GetComponent<Animation>();
            if (animation != null)
            {
                animation.Play();
            }

            if (GameManager.main != null)
            {
                RalraniaGameController ralrania = GameManager.main.gameController as RalraniaGameController;
                if (ralrania != null)
                {
                    // The chapter is marked unlocked and saved, and the save result is only
                    // logged, so it does not hold up play.
                    ralrania.UnlockedChapters.UnlockChapter(_chapter.id);

                    ralrania.Save((bool saveSuccess) =>
                    {
                        Debug.Log("Unlock Chapter: Save success: " + saveSuccess);
                    });
                }
                
                // chapter_num is sent as episode-chapter, so indices 2 and 5 give "2-5".
                ralrania.appEventLogger.LogEvent("use_ticket", new Dictionary<string, object>
                {
                    { "chapter", _chapter.FullTitle},
                    { "chapter_num", _episodeIndex.ToString() + "-" + _chapterIndex.ToString()}
                });
            }

            // Waits 1.5 s, compared with 0.4 s on the free path, before PlayChapter runs.
            StartCoroutine(WaitAndThenPlay(1.5f));
        }
        else
        {
            // On failure, the controls disabled in ConsumeTicketAndPlayRoutine are enabled again
            // and the store opens.
            CloseButton.interactable = true;
            ScrimButton.interactable = true;
            HeaderButton.interactable = true;

            PlayImage.DOScale(Vector3.one, 0.2f).SetDelay(0.2f).SetEase(Ease.OutQuad);

            RalraniaMainMenu mainMenu = FindObjectOfType<RalraniaMainMenu>();
            mainMenu.ShowStoreOverlay();
        }
    }

    private void ShowStore()
    {
        Debug.Log("Show Store");

        RalraniaMainMenu mainMenu = FindObjectOfType<RalraniaMainMenu>();
        mainMenu.ShowStoreOverlay();
    }

    private uint GetTicketsRequiredToStart()
    {
        if (GameManager.main != null)
        {
            RalraniaGameController ralrania = GameManager.main.gameController as RalraniaGameController;
            if (ralrania != null)
            {
                // The controller decides the price, and without a controller the chapter's
                // first-play price is the fallback.
                return ralrania.GetTicketsRequiredToStartChapter(_chapter);
            }
        }

        return _chapter.Price.FirstPlayTicketPrice;
    }

    private bool ShouldShowAchievementModeWarning()
    {
        return _chapter.ShouldShowAchievementModeWarning();
    }

    private void PlayChapter()
    {
        // With the warning, the controls are enabled again and the choice passes to the main
        // menu's achievement-mode overlay; accepting calls the play callback, and the other
        // callback shows the ticket counter again, which stays hidden while the warning is up.
        if (ShouldShowAchievementModeWarning())
        {
            CloseButton.interactable = true;
            ScrimButton.interactable = true;
            HeaderButton.interactable = true;

            PlayImage.DOScale(Vector3.one, 0.2f).SetDelay(0.2f).SetEase(Ease.OutQuad);

            RalraniaMainMenu mainMenu = FindObjectOfType<RalraniaMainMenu>();
            mainMenu.TicketCounter.Hide();
            mainMenu.ShowAchievementModeOverlay(() =>
                {
                    _playCallback();
                },
                () =>
                {
                    mainMenu.TicketCounter.Show();
                });
        }
        else
        {
            _playCallback();
        }
    }
}
