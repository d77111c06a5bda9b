/*
 * Drives the end-of-chapter summary screen: it shows the chapter just finished with its
 * achievements, then the next chapter or a no-more-chapters panel, and lets the player replay, go
 * on, open the store or go home. Setup requests the episode list, fills both chapter blocks and
 * starts BuildInScreen, which animates the pieces in and ends with a possible rate-app prompt.
 * Replay and next-chapter buttons go through PlayChapter, which may first show an achievement-mode
 * overlay and then spends tickets before invoking the matching callback. Overlays share one
 * UIOverlayMenuStack added in Awake, and both the home button and the back action lead to
 * LoadMainMenu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using VelveZo;
using VelveZo.Common.Utility;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using VelveZo.Core.GameInstancing;


public class RalraniaSummaryMenu : MonoBehaviour
{
    [Header("External References")]
    public UIStoreOverlay StoreOverlayPrefab;
    public UIAchievementModeOverlay AchievementModeOverlayPrefab;
    public UIConfirmationOverlay ConfirmationOverlayPrefab;

    [Header("Internal References")]
    public Button HomeButton;
    [Space]
    public Image LastChapterThumbnailImage;
    public Button LastChapterReplayButton;
    public Image LastChapterDefaultImage;
    public RectTransform LastChapterReplaySymbolParent;
    public UITicketCounter TicketCounter;
    [Space]
    public UIAchievementItem AchievementPrototype;
    public RectTransform AchievementParent;
    [Space]
    public UIAchievementItem NextChapterAchievementPrototype;
    public RectTransform NextChapterAchievementParent;
    [Space]
    public UINextChapterSelector NextChapterSelector;
    public Text NextChapterDescriptionText;
    [Space]
    public RectTransform LastChapterParent;
    public RectTransform NextChapterParent;
    public RectTransform NoMoreChaptersParent;
    public Text AchievementsHint;
    public Text AchievementPercentText;
    public Image AchievementPercentImage;

    private RalraniaChapterPlayData _lastChapterData;
    private RalraniaChapterPlayData _nextChapterData;

    private UIOverlayMenuStack _overlayMenuStack;

    private List<UIAchievementItem> _achievementItems;
    private List<UIAchievementItem> _nextChapterAchievementItems;

    /// <summary>
    /// No-op defaults let the play paths invoke these delegates without a null check when nothing
    /// is attached.
    /// </summary>
    public Action<RalraniaChapterPlayData> onReplayLastChapter = a => {};
    public Action<RalraniaChapterPlayData> onPlayNextChapter = a => {};
    
    private void Awake()
    {
        HomeButton.onClick.AddListener(LoadMainMenu);

        // The counter is optional; when present, tapping it opens the store overlay.
        if (TicketCounter)
        {
            TicketCounter.Init(()=>
            {
                ShowStoreOverlay();
            });
        }

        // Added at runtime, so every overlay shown from this menu lands on the same stack; the
        // Show methods need it set before they run.
        _overlayMenuStack = this.gameObject.AddComponent<UIOverlayMenuStack>();
        
        // Registers LoadMainMenu as the back action keyed on this menu; LoadMainMenu removes it
        // again.
        BackButtonManager.Instance.PushAction( this, LoadMainMenu);
    }

    /// <summary>
    /// The last chapter's indices must be in range, while the next chapter's may point one past an
    /// episode's end or past the last episode, which the callback below handles.
    /// </summary>
    public void Setup(VelveZo.Progression.ProgressionManager progression, RalraniaAchievementManager achievements, int lastEpisodeIndex, int lastChapterIndex, int nextEpisodeIndex, int nextChapterIndex)
    {
        // Kept at zero scale until BuildInScreen grows them in.
        NextChapterParent.localScale = Vector3.zero;
        LastChapterReplaySymbolParent.localScale = Vector3.zero;
        LastChapterThumbnailImage.transform.localScale = Vector3.zero;

        // All setup waits on this callback, so the chapter data fields and achievement lists stay
        // null until it runs.
        MainEpisodeList.Request((RalraniaEpisodeList episodeList)=>
        {
            // last chapter info:
            _lastChapterData = new RalraniaChapterPlayData();
            _lastChapterData.episodeIndex = lastEpisodeIndex;
            _lastChapterData.chapterIndex = lastChapterIndex;
            _lastChapterData.episodeObject = episodeList.Episodes[lastEpisodeIndex];
            _lastChapterData.chapterObject = _lastChapterData.episodeObject.Chapters[lastChapterIndex];
            _lastChapterData.price = _lastChapterData.episodeObject.Chapters[lastChapterIndex].Price;
            _lastChapterData.isResuming = false;
            _lastChapterData.LoadAchievementState(achievements);
            SetupLastChapterInfo(episodeList,_lastChapterData);

            // An already unlocked chapter is passed as a replay and charged the replay price.
            LastChapterReplayButton.onClick.AddListener(()=>
            {
                var unlocked = (GameManager.main.gameController as RalraniaGameController).UnlockedChapters.IsChapterUnlocked(_lastChapterData.chapterObject.id);
                PlayChapter(_lastChapterData,onReplayLastChapter,unlocked);
            });
                
            // A next chapter past the end of a shorter episode is the next episode's first one.
            if (nextEpisodeIndex < episodeList.Count && nextChapterIndex >= episodeList[nextEpisodeIndex].Chapters.Count)
            {
                // For example, next indices (1, 5) for an episode 1 with five chapters become (2,
                // 0).
                nextEpisodeIndex++;
                nextChapterIndex = 0;
            }
            // Past the last episode only the no-more-chapters panel shows, and _nextChapterData is
            // left unset.
            if (nextEpisodeIndex >= episodeList.Count)
            {
                NextChapterParent.gameObject.SetActive(false);
                NoMoreChaptersParent.gameObject.SetActive(true);
            }
            else
            {
                NextChapterParent.gameObject.SetActive(true);
                NoMoreChaptersParent.gameObject.SetActive(false);

                // next chapter info:
                _nextChapterData = new RalraniaChapterPlayData();
                _nextChapterData.episodeIndex = nextEpisodeIndex;
                _nextChapterData.chapterIndex = nextChapterIndex;
                _nextChapterData.episodeObject = episodeList.Episodes[nextEpisodeIndex];
                _nextChapterData.chapterObject = _nextChapterData.episodeObject.Chapters[nextChapterIndex];
                _nextChapterData.price = _nextChapterData.episodeObject.Chapters[nextChapterIndex].Price;
                _nextChapterData.isResuming = false;
                _nextChapterData.LoadAchievementState(achievements);

                SetNextChapterInfo(episodeList, _nextChapterData);
            }
            
            // Started after both blocks are built, since it animates the achievement items
            // SetupLastChapterInfo created.
            StartCoroutine(BuildInScreen(episodeList));
            
            if (GameManager.main != null)
            {
                RalraniaGameController ralrania = GameManager.main.gameController as RalraniaGameController;
                AchievementsHint.text = String.Format("{0} of {1} achievements unlocked.", ralrania.GetUnlockedAchievementCount(), episodeList.GetTotalAchievementCount());
                // For example, 3 of 12 unlocked gives 0.25, shown as a whole percentage and as a
                // quarter-filled image.
                AchievementPercentText.text = String.Format("{0:P0}", (float) ralrania.GetUnlockedAchievementCount() / (float) episodeList.GetTotalAchievementCount());
                AchievementPercentImage.fillAmount = (float) ralrania.GetUnlockedAchievementCount() / (float) episodeList.GetTotalAchievementCount();
            }
        });
    }

    /// <summary>
    /// Shows at most one prompt per chapter number: chapters already in chaptersWhereAPromptWasSeen
    /// are skipped, and when the notification condition holds the rate prompt is not shown for that
    /// chapter.
    /// </summary>
    private void ShowPopupIfNeeded(RalraniaEpisodeList episodeList)
    {
        if (GameManager.main != null)
        {
            var ralrania = GameManager.main.gameController as RalraniaGameController;
            var chapterNum = _lastChapterData.chapterObject.ChapterNumber;
            if (!ralrania.chaptersWhereAPromptWasSeen.Contains(chapterNum))
            {
                if (!ralrania.hasUserEnabledNotifications && episodeList.PushNotificationPromptChapters.Contains(chapterNum))
                {
                }

                else if (!ralrania.hasUserRatedApp && episodeList.RateAppPromptChapters.Contains(chapterNum))
                {
                    // Marked as seen before the overlay appears, so whichever button is chosen the
                    // prompt does not return for this chapter.
                    ralrania.chaptersWhereAPromptWasSeen.Add(chapterNum);
					ShowConfirmationOverlay("REVIEW US", "Enjoying The Mummy Dark Universe Stories? Leave us a review!", "Yes", "No", ()=>
                    {
                        ralrania.OpenReviewPage();
                        // Only the yes path sets hasUserRatedApp; choosing no leaves it false, so
                        // other listed chapters can still prompt.
                        ralrania.hasUserRatedApp = true;
                    });
                    // Show dialog prompting them to rate our app.
                }
            }
        }
    }

    /// <summary>
    /// Runs in stages, each waiting for the last: the thumbnail pops in, each achievement builds
    /// in, then each plays its completed state, then a short pause the player can skip, the
    /// next-chapter block, the replay symbol, and finally the prompt check.
    /// </summary>
    private IEnumerator BuildInScreen(RalraniaEpisodeList episodeList)
    {
        NextChapterParent.localScale = Vector3.zero;
        LastChapterReplaySymbolParent.localScale = Vector3.zero;
        LastChapterThumbnailImage.transform.localScale = Vector3.zero;

        yield return new WaitForSeconds(0.4f);
        LastChapterThumbnailImage.transform.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack);

        // Counts animations still running: each start adds one and each completion callback
        // removes one, so the loop below waits until all finish; with no achievements it is
        // skipped.
        int achievementsRemaining = 0;
        for (int i = 0; i < _achievementItems.Count; i++)
        {
            // Staggered starts; the third item (i = 2) begins after 0.1 + 2 × 0.4 = 0.9 s.
            _achievementItems[i].AnimatedBuildIn(0.1f + i*0.4f, false, ()=>
            {
                achievementsRemaining--;
            });
            achievementsRemaining++;
        }

        while (achievementsRemaining > 0)
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.3f);

        achievementsRemaining = 0;
        for (int i = 0; i < _achievementItems.Count; i++)
        {
            _achievementItems[i].AnimateCompletedState(i*0.4f, ()=>
            {
                achievementsRemaining--;
            });
            achievementsRemaining++;
        }

        while (achievementsRemaining > 0)
        {
            yield return null;
        }

        yield return StartCoroutine(WaitForSecondsOrTapThrough(0.4f));
        yield return NextChapterParent.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack).WaitForCompletion();
        // Not awaited, so ShowPopupIfNeeded runs at once while the replay symbol grows in 0.7 s
        // later.
        LastChapterReplaySymbolParent.DOScale(Vector3.one, 0.4f).SetEase(Ease.OutQuad).SetDelay(0.7f);

        ShowPopupIfNeeded(episodeList);
    }

    /// <summary>
    /// Ends after time seconds, or earlier once minTime has passed and the primary mouse button is
    /// held. With minTime 0, a held button ends the wait on the first later frame, because on the
    /// starting frame Time.time equals startTime and the check is strict.
    /// </summary>
    private IEnumerator WaitForSecondsOrTapThrough(float time, float minTime = 0.0f)
    {
        float startTime = Time.time;
        while (Time.time < startTime + time)
        {
            if (Time.time > startTime + minTime && Input.GetMouseButton( 0 ))
            {
                break;
            }

            yield return null;
        }
    }

    private void SetupLastChapterInfo(RalraniaEpisodeList episodeList, RalraniaChapterPlayData data)
    {
        // An out-of-range index is only logged; the steps below still use data.chapterObject,
        // which Setup looked up earlier.
        if (data.episodeIndex >= episodeList.Count || data.chapterIndex >= episodeList[data.episodeIndex].Chapters.Count)
        {
            Debug.LogError("Chapter info not valid! Episode Index: " + data.episodeIndex + " Chapter Index: " + data.chapterIndex);
        }

        LastChapterDefaultImage.gameObject.SetActive(true);
        // The default image stays visible until the thumbnail callback replaces it.
        data.chapterObject.RequestThumbnail(OnLastChapterThumbnailLoaded);

        _achievementItems = new List<UIAchievementItem>();
        for (int i = 0; i < data.chapterObject.Achievements.Count; i++)
        {
            var achievement = data.chapterObject.Achievements[i];
            // Each item is a clone of the prototype, parented without keeping world position so
            // the layout places it, and readied for the staged build-in.
            var achievementItem = UnityEngine.Object.Instantiate(AchievementPrototype);

            achievementItem.Init(achievement.Description, data.IsAchievementUnlocked(i));
            achievementItem.transform.SetParent(AchievementParent, false);
            achievementItem.PrepareForAnimatedBuildIn();

            _achievementItems.Add(achievementItem);
        }
        // The prototype is hidden after cloning so it does not show among the items.
        AchievementPrototype.gameObject.SetActive(false);
    }

    private void OnLastChapterThumbnailLoaded(Sprite sprite)
    {
        // Unity's null check also catches an image destroyed before the thumbnail arrives.
        if (LastChapterThumbnailImage != null)
        {
            LastChapterThumbnailImage.sprite = sprite;
            LastChapterDefaultImage.gameObject.SetActive(false);
        }
    }

    private void SetNextChapterInfo(RalraniaEpisodeList episodeList, RalraniaChapterPlayData data)
    {
        if (data.episodeIndex >= episodeList.Count || data.chapterIndex >= episodeList[data.episodeIndex].Chapters.Count)
        {
            Debug.LogError("Chapter info not valid! Episode Index: " + data.episodeIndex + " Chapter Index: " + data.chapterIndex);
        }

        // The last argument tells the selector whether starting this chapter costs any tickets.
        NextChapterSelector.Init(data, (RalraniaChapterPlayData x) =>
        {
            var ralrania = GameManager.main.gameController as RalraniaGameController;
            var unlocked = ralrania.UnlockedChapters.IsChapterUnlocked(x.chapterObject.id);
            PlayChapter(x, onPlayNextChapter, unlocked);
        },GetTicketsRequiredToStart(data.chapterObject) != 0);

        NextChapterDescriptionText.text = data.chapterObject.Description;

        _nextChapterAchievementItems = new List<UIAchievementItem>();
        for (int i = 0; i < data.chapterObject.Achievements.Count; i++)
        {
            var achievement = data.chapterObject.Achievements[i];
            var achievementItem = UnityEngine.Object.Instantiate(NextChapterAchievementPrototype);

            achievementItem.Init(achievement.Description, data.IsAchievementUnlocked(i));
            achievementItem.transform.SetParent(NextChapterAchievementParent, false);

            _nextChapterAchievementItems.Add(achievementItem);
        }
        NextChapterAchievementPrototype.gameObject.SetActive(false);

    }

    public void LoadMainMenu()
    {
        // Removes the back action and disables the buttons first, so a second tap cannot start
        // another load or a chapter.
        BackButtonManager.Instance.RemoveAction( this );
        HomeButton.interactable = false;
        LastChapterReplayButton.interactable = false;
        NextChapterSelector.LoadButton.interactable = false;
        
        (GameManager.main.gameController as RalraniaGameController).LoadMainMenu(()=>
        {
            // The summary scene is unloaded only after the main menu has loaded, and only if it is
            // still loaded.
            if (SceneManager.GetSceneByName("ChapterSummaryMenu").isLoaded)
            {
                SceneManager.UnloadSceneAsync("ChapterSummaryMenu");
            }
        });
    }

    public UIStoreOverlay ShowStoreOverlay()
    {
        // Keeps at most one store overlay: an existing one is returned instead, and open_store is
        // logged only when a new one opens.
        if (!_overlayMenuStack.IsShowingOverlay<UIStoreOverlay>())
        {
            var storeOverlay = UnityEngine.Object.Instantiate(StoreOverlayPrefab);

            _overlayMenuStack.PushOverlayMenu(storeOverlay);
            
            var ralrania = (GameManager.main.gameController as RalraniaGameController);
            ralrania.appEventLogger.LogEvent("open_store",
                new Dictionary<string, object> {{"opened_from", "chapter_end"}});

            return storeOverlay;
        }

        return _overlayMenuStack.GetOverlayOfType<UIStoreOverlay>() as UIStoreOverlay;
    }

    public UIAchievementModeOverlay ShowAchievementModeOverlay(Action playCallback, Action cancelCallback = null)
    {
        // Same single-instance rule as the store overlay; cancelCallback may be null.
        if (!_overlayMenuStack.IsShowingOverlay<UIAchievementModeOverlay>())
        {
            var overlay = UnityEngine.Object.Instantiate(AchievementModeOverlayPrefab);
            overlay.Init(playCallback, cancelCallback);
            _overlayMenuStack.PushOverlayMenu(overlay);
            return overlay;
        }
        
        return _overlayMenuStack.GetOverlayOfType<UIAchievementModeOverlay>() as UIAchievementModeOverlay;
    }

    /// <summary>
    /// isReplay selects the ticket price, and when a warning is needed, no tickets are spent until
    /// the player confirms play in the overlay.
    /// </summary>
    void PlayChapter(RalraniaChapterPlayData chapterData, Action<RalraniaChapterPlayData> chapterPlayCallback, bool isReplay = false)
    {
        if (chapterData.chapterObject.ShouldShowAchievementModeWarning())
        {
            ShowAchievementModeOverlay(() =>
            {
                StartCoroutine(ConsumeTicketAndPlayRoutine(chapterData, chapterPlayCallback, isReplay));
            });
        }
        else
        {
            StartCoroutine(ConsumeTicketAndPlayRoutine(chapterData, chapterPlayCallback, isReplay));
        }
    }

    IEnumerator ConsumeTicketAndPlayRoutine(RalraniaChapterPlayData chapterData, Action<RalraniaChapterPlayData> chapterPlayCallback, bool isReplay)
    {
        // The buttons stay disabled until the chapter starts, or until a failed ticket spend
        // re-enables them.
        HomeButton.interactable = false;
        LastChapterReplayButton.interactable = false;
        NextChapterSelector.LoadButton.interactable = false;
        var ralrania = (RalraniaGameController)GameManager.main.gameController;
        // For example, a first-play price of 1 and a replay price of 0 makes a replay skip
        // ConsumeTickets and start at once.
        var ticketsRequired = chapterData.price.FirstPlayTicketPrice;
        if(isReplay)
        {
            ticketsRequired = chapterData.price.ReplayTicketPrice;
        }

        if (ticketsRequired > 0)
        {
            // On success the chapter callback runs 1.5 s later, and use_ticket is logged after
            // that callback returns.
            ralrania.purchasingManager.ConsumeTickets(ticketsRequired,(bool success) =>
            {
                TicketConsumeCallback(success, () =>
                {
                    chapterPlayCallback(chapterData);
                    ralrania.appEventLogger.LogEvent(
                        "use_ticket",
                        new Dictionary<string, object>
                        {
                            {"chapter", chapterData.chapterObject.FullTitle},
                            {
                                "chapter_num",
                                chapterData.episodeIndex + "-" + chapterData.chapterIndex
                            }
                        });

                });
            });
        }
        else
        {
            chapterPlayCallback(chapterData);
        }

        // Yields once so the method can run as a coroutine; the ticket path finishes later through
        // callbacks.
        yield return null;
    }

    IEnumerator WaitAndThenPlay(float time, Action chapterPlayCallback)
    {
        yield return new WaitForSeconds(time);
        chapterPlayCallback();
    }
    
    void TicketConsumeCallback(bool success, Action chapterPlayCallback)
    {
        if (success)
        {
            if (TicketCounter)
            {
                TicketCounter.UpdateTicketCounter();
            }

            // Both branches wait 1.5 s before playing; the ticket symbol's animation, when it has
            // one, plays during that wait.
            var animation = NextChapterSelector.TicketSymbol.GetComponent<Animation>();
            if (animation != null)
            {
                animation.Play();
                StartCoroutine(WaitAndThenPlay(1.5f, chapterPlayCallback));
            }
            else
            {
                StartCoroutine(WaitAndThenPlay(1.5f, chapterPlayCallback));
            }
        }
        else
        {
            // On failure the buttons come back and the store opens so the player can get more
            // tickets.
            HomeButton.interactable = true;
            LastChapterReplayButton.interactable = true;
            NextChapterSelector.LoadButton.interactable = true;
            ShowStoreOverlay();
        }
    }

    /// <summary>
    /// Without a game manager, the chapter's own first-play price is used.
    /// </summary>
    private uint GetTicketsRequiredToStart(RalraniaChapter chapter)
    {
        if (GameManager.main != null)
        {
            var ralrania = GameManager.main.gameController as RalraniaGameController;
            return ralrania.GetTicketsRequiredToStartChapter(chapter);
        }
        else
        {
            return chapter.Price.FirstPlayTicketPrice;
        }
    }

	/// <summary>
	/// Unlike the other Show methods, this always creates and pushes a new overlay, even if one is
	/// already showing.
	/// </summary>
	public UIConfirmationOverlay ShowConfirmationOverlay(string title, string message, string yesButton, string noButton, Action onYesSelectedCallback, Action onNoSelectedCallback = null)
	{
		var confirmationOverlay = UnityEngine.Object.Instantiate(ConfirmationOverlayPrefab);

		confirmationOverlay.Init(title, message, yesButton, noButton, onYesSelectedCallback, onNoSelectedCallback);

		_overlayMenuStack.PushOverlayMenu(confirmationOverlay);

		return confirmationOverlay;
	}
}
