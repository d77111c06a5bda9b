/*
 * Main menu screen that builds the chapter list and routes taps to overlays. Setup stores the
 * progression and achievement managers, hides the main panel and requests the episode list. When
 * the list arrives, the callback shows the panel, rebuilds the episode selectors and coming-soon
 * banners, points the next-chapter banner at the in-progress chapter or else the next one, and
 * then sets each chapter's lock from progression. Tapping a chapter opens a synopsis overlay whose
 * play action raises onPlayEpisode. Every overlay is made from a prefab and handed to the overlay
 * stack that Awake adds, so Awake must run before any Show method.
 */
using System.Collections.Generic;
using VelveZo;
using VelveZo.Core.GameInstancing;
using System;
using UnityEngine;
using UnityEngine.UI;
using VelveZo.Progression;
using VelveZo.NightLexicon;

public class RalraniaMainMenu : MonoBehaviour
{
    /// <summary>
    /// Starts with an empty handler, so invoking it with no subscribers does not throw.
    /// </summary>
    public event Action<RalraniaChapterPlayData> onPlayEpisode = (a) => { };

    [Header("Prefab References")]
    public UIEpisodeSelector EpisodeSelectorPrefab;
    public UISynopsisOverlay SynopsisOverlayPrefab;
    public UISettingsOverlay SettingsOverlayPrefab;
    public UIStoreOverlay StoreOverlayPrefab;
    public UIConfirmationOverlay ConfirmationOverlayPrefab;
    public UIAchievementModeOverlay AchievementModeOverlayPrefab;
    public UITextDisplayOverlay TextDisplayOverlayPrefab;

    [Header("Internal References")]
    public RectTransform EpisodeParent;
    public RectTransform PanelTransform;
    public Button SettingsButton;
    public NextChapterInfo NextChapter;
    public UINextChapterSelector NextChapterSelector;
    public UIComingSoonBanner ComingSoonBannerPrototype;
    public UILockedChapterArea LockedChapterArea;
    public RectTransform MainParent;
    public UITicketCounter TicketCounter;

    public AudioSource MusicSource;

    /// <summary>
    /// Set by Setup; until then IsChapterUnlocked logs an error and returns false.
    /// </summary>
    ProgressionManager _latestProgressState;
    RalraniaAchievementManager _achievementManager;

    /// <summary>
    /// These lists keep the last build's instances so a rebuild can destroy them.
    /// </summary>
    List<UIEpisodeSelector> _episodeSelectors = new List<UIEpisodeSelector>();
    List<UIComingSoonBanner> _comingSoonBanners = new List<UIComingSoonBanner>();

    UIOverlayMenuStack _overlayStack;

    void Awake()
    {
        if(TicketCounter)
        {
            // The ticket counter is optional; when it is present, tapping it opens the store.
            TicketCounter.Init(() => ShowStoreOverlay());
        }
        SettingsButton.onClick.AddListener(ShowSettingsOverlay);
        _overlayStack = gameObject.AddComponent<UIOverlayMenuStack>();
        // The main panel stays hidden until Setup's episode-list callback turns it on.
        MainParent.gameObject.SetActive(false);
    }

    void BuildEpisodeList(RalraniaEpisodeList episodeList)
    {
        // A menu set up again drops the selectors and banners of its earlier build.
        foreach(var old in _episodeSelectors)
        {
            Destroy(old.gameObject);
        }
        _episodeSelectors.Clear();
        foreach(var old in _comingSoonBanners)
        {
            Destroy(old.gameObject);
        }
        _comingSoonBanners.Clear();
        // Totals chapters across all episodes, e.g. episodes with 3 and 4 chapters give 7.
        int chapterCount = 0;
        foreach(var episode in episodeList)
        {
            UIEpisodeSelector selector = Instantiate(EpisodeSelectorPrefab);
            selector.transform.SetParent(EpisodeParent, false);
            selector.Init(episode, _achievementManager, OnChapterTapped);
            _episodeSelectors.Add(selector);
            chapterCount += episode.Chapters.Count;
        }
        foreach(var banner in episodeList.ComingSoonBanners)
        {
            var bannerCopy = Instantiate(ComingSoonBannerPrototype);
            // Copies go under the prototype's own parent, and the prototype is then hidden, so the
            // scene object acts only as a template; a copy made after that is shown itself.
            bannerCopy.transform.SetParent(ComingSoonBannerPrototype.transform.parent, false);
            bannerCopy.gameObject.SetActive(true);
            bannerCopy.Init(banner);
            _comingSoonBanners.Add(bannerCopy);
        }
        ComingSoonBannerPrototype.gameObject.SetActive(false);
        // With MinEpisodesToShow 10 and 7 chapters in total, the locked area gets 3 and 8, the
        // count of missing slots and the 1-based number of the first. The first value is zero or
        // negative when there are at least as many chapters as that minimum.
        LockedChapterArea.Init(episodeList.MinEpisodesToShow - chapterCount, chapterCount + 1);
    }

    void SetBannerChapter(RalraniaEpisodeList episodeList, int episodeIndex, int chapterIndex, bool isInProgress)
    {
            // set banner appropriately
        episodeIndex = Math.Min(episodeList.Episodes.Count - 1, episodeIndex);
        chapterIndex = Math.Min(episodeList.Episodes[episodeIndex].Chapters.Count - 1, chapterIndex);
        RalraniaChapterPlayData pData = new RalraniaChapterPlayData();
        pData.episodeIndex = episodeIndex;
        pData.chapterIndex = chapterIndex;
        pData.episodeObject = episodeList.Episodes[episodeIndex];
        pData.chapterObject = pData.episodeObject.Chapters[chapterIndex];
        pData.isResuming = isInProgress;
        pData.LoadAchievementState(_achievementManager);

        // A banner tap goes through the same OnChapterTapped path as the list selectors.
        NextChapterSelector.Init(pData, OnChapterTapped);
    }

    void ActivateUnlockedEpisodes()
    {
        // first, activate all the episodes that should be unlocked.
        foreach(var episode in _episodeSelectors)
        {
            foreach(var chapter in episode.chapterSelectors)
            {
                // Locks are recomputed from the progress state on each build; this call passes
                // true where IsChapterUnlocked passes false.
                chapter.IsLocked = !(_latestProgressState.IsProgressNodePassedOrActive(chapter.Chapter.chapterNode, true));
            }
        }
    }

    public void OnChapterTapped(RalraniaChapterPlayData chapterPlayData)
    {
        // The event's current delegate is passed by value, so handlers added to onPlayEpisode
        // after the overlay opens are not called by its play button.
        ShowChapterSynopsisOverlay(chapterPlayData, onPlayEpisode);
    }

    public void OnTicketTapped()
    {

    }

    UISynopsisOverlay ShowChapterSynopsisOverlay(RalraniaChapterPlayData playData, Action<RalraniaChapterPlayData> onPlay)
    {
        var overlay = Instantiate(SynopsisOverlayPrefab);
        overlay.Init(playData, playData.isLocked, () => onPlay(playData));
        _overlayStack.ShowOverlayMenu(overlay);

        // The cast requires the game controller to be a RalraniaGameController.
        var gameController = (RalraniaGameController)GameManager.main.gameController;

        gameController.appEventLogger.LogEvent(
            "chapter_clicked",
            new Dictionary<string, object>
            {
                {"chapter", playData.chapterObject.FullTitle},
                {"chapter_num", playData.episodeIndex + "-" + playData.chapterIndex},
            }
        );

        return overlay;
    }

    public UIStoreOverlay ShowStoreOverlay()
    {
        // Only one store overlay is kept; a repeat call returns the open one and logs no event.
        if(!_overlayStack.IsShowingOverlay<UIStoreOverlay>())
        {
            var store = Instantiate(StoreOverlayPrefab);
            _overlayStack.PushOverlayMenu(store);
            
            var gameController = GameManager.main.gameController as RalraniaGameController;

            gameController.appEventLogger.LogEvent(
                "open_store",
                new Dictionary<string, object>
                {
                    {"opened_from", "main_menu"},
                }
            );

            return store;
        }
        else
        {
            return _overlayStack.GetOverlayOfType<UIStoreOverlay>() as UIStoreOverlay;
        }
    }

    public UITextDisplayOverlay ShowTextOverlay()
    {
        // Same single-instance rule as the store: an open text overlay is returned instead of a
        // new one.
        if(!_overlayStack.IsShowingOverlay<UITextDisplayOverlay>())
        {
            var textOverlay = Instantiate(TextDisplayOverlayPrefab);
            _overlayStack.PushOverlayMenu(textOverlay);
            return textOverlay;
        }
        else
        {
            return _overlayStack.GetOverlayOfType<UITextDisplayOverlay>() as UITextDisplayOverlay;
        }
    }

    public UIConfirmationOverlay ShowConfirmationOverlay(
        string title,
        string message,
        string yesButton,
        string noButton,
        Action onYesSelectedCallback,
        Action onNoSelectedCallback = null)
    {
        var overlay = Instantiate(ConfirmationOverlayPrefab);
        overlay.Init(title, message, yesButton, noButton, onYesSelectedCallback, onNoSelectedCallback);
        _overlayStack.PushOverlayMenu(overlay);
        return overlay;
    }

    public UIConfirmationOverlay ShowConfirmationOverlay(
        string title,
        string message,
        Action onYesSelectedCallback,
        Action onNoSelectedCallback = null)
    {
        var overlay = Instantiate(ConfirmationOverlayPrefab);
        // This overload leaves the button labels to the overlay's shorter Init.
        overlay.Init(title, message, onYesSelectedCallback, onNoSelectedCallback);
        _overlayStack.PushOverlayMenu(overlay);
        return overlay;
    }

    public UIAchievementModeOverlay ShowAchievementModeOverlay(Action onPlaySelectedCallback, Action onCancelSelectedCallback = null)
    {
        var overlay = Instantiate(AchievementModeOverlayPrefab);
        overlay.Init(onPlaySelectedCallback, onCancelSelectedCallback);
        _overlayStack.PushOverlayMenu(overlay);
        return overlay;
    }

    public void Setup(ProgressionManager progression, RalraniaAchievementManager achievements,
            int nextEpisodeIndex, int nextChapterIndex, int episodeInProgress, int chapterInProgress)
    {
        _latestProgressState = progression;
        _achievementManager = achievements;
        // Hiding again means a repeat Setup shows nothing until its new list arrives.
        MainParent.gameObject.SetActive(false);

        MainEpisodeList.Request(
            (episodeList) =>
            {
                MainParent.gameObject.SetActive(true);
                BuildEpisodeList(episodeList);
                // An in-progress chapter wins only when both of its indices are non-negative;
                // otherwise the banner shows the next chapter and is not marked as resuming.
                if(episodeInProgress >= 0 && chapterInProgress >= 0)
                {
                    SetBannerChapter(episodeList, episodeInProgress, chapterInProgress, true);
                }
                else
                {
                    SetBannerChapter(episodeList, nextEpisodeIndex, nextChapterIndex, false);
                }
                // Must follow BuildEpisodeList, because it walks the selectors created there.
                ActivateUnlockedEpisodes();
            }
        );

        var backButtonManager = BackButtonManager.Instance;

        // Clearing first leaves the quit confirmation as the only back action after Setup.
        backButtonManager.ClearAllActions();
        backButtonManager.PushAction(this, QuitConfirmation);
    }

    void QuitConfirmation()
    {
        // Yes quits the application; the no callback is left null.
        ShowConfirmationOverlay(
            "EXIT GAME",
            "Do you want to exit The Mummy Dark Universe Stories?",
            ()=>{ Application.Quit(); }
        );
    }

    void ShowSettingsOverlay()
    {
        // The counter is hidden while settings are open and shown again when the settings overlay
        // hides itself.
        if(TicketCounter != null)
        {
            TicketCounter.Hide();
        }

        var settingsOverlay = Instantiate(SettingsOverlayPrefab);
        settingsOverlay.OnMenuHideSelf += ()=>
        {
            if(TicketCounter != null)
            {
                TicketCounter.Show();
            }
        };
        _overlayStack.ShowOverlayMenu(settingsOverlay);
    }

    public void ClearSaveAndRestart()
    {
        RalraniaGameController.tempMain.DeleteSaves();
    }

    public bool IsChapterUnlocked(RalraniaChapter chapter)
    {
        if(_latestProgressState != null)
        {
            return _latestProgressState.IsProgressNodePassedOrActive(chapter.chapterNode, false);
        }
        Debug.LogError("Progress State was not specified in RalraniaMainMenu.");
        return false;
    }
}
