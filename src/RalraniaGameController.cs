/*
 * Drives the app's top-level flow: it builds the service managers, loads two save profiles, and
 * moves the player between the home menu, chapter play and the chapter summary menu. Begin loads
 * the temp snapshot first and then the main save, so OnFirstDataLoad can choose between resuming a
 * chapter, showing the menu, or starting episode 0 chapter 0 on a first run. Starting a chapter
 * goes through LoadGameInstanceForChapter, which records the in-progress indices, saves, unloads
 * any menu scene and begins a session. QuitChapter and _EndChapter clear those indices, delete the
 * temp snapshot, save and return to a menu. Save writes the main profile whenever main data is
 * loaded, and the temp profile only while a chapter is in progress with autosave on.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using VelveZo;
using VelveZo.Core;
using VelveZo.Core.GameInstancing;
using VelveZo.Progression;
using VelveZo.AssetBundleManagement;
using VelveZo.Save;
using VelveZo.Audio;
using PlayFab.ClientModels;
using PlayFab;
using Ralrania;
using Ralrania.Purchasing;
using Ralrania.PlayFabInterface;
using Ralrania.AdjustInterface;
using Ralrania.FacebookInterface;
using Ralrania.IronSourceInterface;
using VelveZo.InAppPurchases;

public class RalraniaGameController : GameController {

    [CharacterReference]
    public string mainCharacterID = "612781639";

    private const string PLAYFAB_TITLE_ID = "YOUR_PLAYFAB_TITLE_ID";

    /// <summary>
    /// The main interface holds the cross-chapter data under the gamesave profile, and the temp
    /// interface holds the mid-chapter snapshot under currentplay. Both are created in Begin, so
    /// Save, SaveSettings or the delete methods need Begin to have run first.
    /// </summary>
    private SaveAsyncInterface _mainSaveInterface;
    private SaveAsyncInterface _tempSaveInterface;

    /// <summary>
    /// _mainLoadedData stays null until OnFirstDataLoad runs, and Save does nothing while it is
    /// null. _tempLoadedData is non-null when a snapshot was loaded at startup or written by Save
    /// this session; OnFirstDataLoad uses it to choose resume over the menu.
    /// </summary>
    private RalraniaMainSaveData _mainLoadedData;
    private RalraniaSaveData _tempLoadedData;

    private RalraniaChapter _currentChapter;
    private RalraniaAchievementManager _achievementManager;
    private ProgressionManager _canonProgress;
    private RalraniaPushNotifications _pushNotifications;

    private const string MAIN_SAVE_PROFILE = "gamesave";

    private const string TEMP_SAVE_PROFILE = "currentplay";

    /// <summary>
    /// Both at -1 means no chapter is being played. Both at 0 or more give the episode and chapter
    /// index that a resume reopens, and they are what Save writes as episodeInProgress and
    /// chapterInProgress.
    /// </summary>
    private int _episodeInProgress = -1;
    private int _chapterInProgress = -1;
    private bool _isEpisodeInProgress { get { return _episodeInProgress >= 0 && _chapterInProgress >= 0; } }

    /// <summary>
    /// These are the next chapter to play, stored in the save as currentEpisodeIndex and
    /// currentChapterIndex. They advance only in _EndChapter when the chapter's progression node
    /// was still active, and are reset to 0 by DeleteSaves.
    /// </summary>
    private int _nextEpisode = 0;
    private int _nextChapter = 0;

    private AssetBundleObject _productDatabaseAssetBundle = null;

    private RalraniaPurchasingManager _purchasingManager = null;
    public RalraniaPurchasingManager purchasingManager { get { return _purchasingManager; } }

    private AppEventLogger _appEventLogger;
    public AppEventLogger appEventLogger { get { return _appEventLogger; } }

    private AdjustManager _adjustManager;
    public AdjustManager adjustManager { get { return _adjustManager; } }

    private PlayFabManager _playFabManager;
    public PlayFabManager playFabManager { get { return _playFabManager; } }

    public bool hasUserEnabledNotifications { get; set; }
    public bool hasUserRatedApp { get; set; }

    /// <summary>
    /// Copied into the main save on each Save and restored on load. A null list is saved as empty.
    /// </summary>
    public List<int> chaptersWhereAPromptWasSeen { get; set; }

    /// <summary>
    /// Only replaces the manager when it is logged out. The replacement keeps the OnError handler
    /// and the event logger sends through it.
    /// </summary>
    public void ReconnectPlayFab()
    {
        if (!_playFabManager.IsLoggedIn())
        {
            _playFabManager = new PlayFabManager(PLAYFAB_TITLE_ID) { OnError = _playFabManager.OnError };
            _appEventLogger = new AppEventLogger(_facebookManager, _playFabManager, _adjustManager);
        }
    }

    private FacebookManager _facebookManager;
    public FacebookManager facebookManager { get { return _facebookManager; } }

    private IronSourceManager _ironSourceManager;
    public IronSourceManager ironSourceManager { get { return _ironSourceManager; } }

    private MemoryManager _memoryManager;
    public MemoryManager memoryManager { get { return _memoryManager; } }

    public ProgressionManager CanonProgress {
        get {
            return _canonProgress;
        }
    }

    public override GameInstance mainInstance {
        get {
            return _sessionManager.currentInstance;
        }
    }

    public RalraniaGameInstance mainRalraniaInstance {
        get {
            return mainInstance as RalraniaGameInstance;
        }
    }

    private AudioManager _audioManager = null;
    public AudioManager audioManager { get { return _audioManager; } }

    private AudioSource _menuAudio = null;

    private bool _disableAchievementModeWarning = false;
    public bool DisableAchievementModeWarning {
        get {
            return _disableAchievementModeWarning;
        }

        set {
            _disableAchievementModeWarning = value;
        }
    }

    private UnlockedChapterManager _unlockedChapterManager = null;
    public UnlockedChapterManager UnlockedChapters { get { return _unlockedChapterManager; } }

    private bool _hasLoadedAppForFirstTime = false;
    public bool HasLoadedAppForFirstTime {
        get { return _hasLoadedAppForFirstTime; }
        set { _hasLoadedAppForFirstTime = value; }
    }

    /// <summary>
    /// Records whether the instance was already paused at suspend, so OnResume does not unpause a
    /// game the player had paused.
    /// </summary>
    private bool _wasPaused = false;

    /// <summary>
    /// Builds every service manager eagerly. Only _playFabManager must exist before the
    /// AppEventLogger, which takes it along with the Facebook and Adjust managers.
    /// </summary>
    public RalraniaGameController(IGameSessionManager sessMgr, AssetBundleObject productDatabaseAssetBundle) : base(sessMgr) {
        _playFabManager = new PlayFabManager(PLAYFAB_TITLE_ID);
        // A manager built from the Resources database is usable at once. CreatePurchasingManager
        // may later replace it with one built from the asset bundle, once that request completes.
        _purchasingManager = new RalraniaPurchasingManager(Resources.Load<ProductDatabase>("RalraniaProductDatabase"));
        _productDatabaseAssetBundle = productDatabaseAssetBundle;
        CreatePurchasingManager();
        _facebookManager = new FacebookManager(null);
        _ironSourceManager = new IronSourceManager();
        _memoryManager = new MemoryManager();
        _adjustManager = new AdjustManager();
        _audioManager = new AudioManager();
        _appEventLogger = new AppEventLogger(_facebookManager, _playFabManager, _adjustManager);
        _unlockedChapterManager = new UnlockedChapterManager();
        _achievementManager = new RalraniaAchievementManager();
        // Needs GameManager.main to be set before this controller is built.
        _pushNotifications = new RalraniaPushNotifications(GameManager.main.gameObject);
        _pushNotifications.RegisterDevice();

        // The static points at the most recently constructed controller.
        tempMain = this;

        // A rewarded ad that fails to show and any PlayFab error both raise the same connection
        // error popup, differing only in the message.
        _ironSourceManager.onRewardedVideoAdShowFailedEvent += (IronSourceError obj) => {
            ShowConnectionError("IronSource Error");
        };

        _playFabManager.OnError += (PlayFabError error) => {
            ShowConnectionError("PlayFab Error");
        };
    }

    private void ShowConnectionError(string msg) {
        ConnectionError.Show(msg);
    }

    public override void Begin() {
        _mainSaveInterface = _sessionManager.CreateSaveInterface(MAIN_SAVE_PROFILE);
        _tempSaveInterface = _sessionManager.CreateSaveInterface(TEMP_SAVE_PROFILE);
        DebugSaveProfile debugData = null;

        if (debugData == null) {
            // Temp data is loaded first so _tempLoadedData is set before OnFirstDataLoad runs. A
            // failed or empty temp load leaves it null, which sends the player to the menu instead
            // of resuming.
            _tempSaveInterface.LoadAsync<RalraniaSaveData>((success, data) => {
                if (success && data != null) {
                    // The copy keeps the controller's state apart from the object the save
                    // interface returned.
                    _tempLoadedData = data.Copy<RalraniaSaveData>();
                }
                _mainSaveInterface.LoadAsync<RalraniaMainSaveData>(OnFirstDataLoad);
            });
        } else {
            Debug.Log("Found debug data: " + debugData.name);
            _tempLoadedData = debugData.data.Copy<RalraniaSaveData>();
            OnFirstDataLoad(true, debugData.data.Copy<RalraniaMainSaveData>());
        }
    }

    public void CreatePurchasingManager()
    {
        // Without a bundle, the manager built from Resources in the constructor stays in place.
        // Any download or type failure below only logs, so that manager is kept.
        if (_productDatabaseAssetBundle != null)
        {
            _productDatabaseAssetBundle.RequestObject((productDatabaseObject) =>
            {
                ProductDatabase productDatabase = null;

                if (productDatabaseObject != null)
                {
                    // An object of another type gives null here and is reported below.
                    productDatabase = productDatabaseObject as ProductDatabase;

                    if (productDatabase != null)
                    {
                        _purchasingManager = new RalraniaPurchasingManager(productDatabase);
                    }
                    else
                    {
                        Debug.LogError("Could not convert downloaded object to a ProductDatabase");
                    }
                }
                else
                {
                    Debug.LogError("Could not download the product database.");
                }
            }, null);
        }
    }

    /// <summary>
    /// Saves first, then schedules notifications, logs a suspend event with attribution, and
    /// finally freezes the running instance and ad playback.
    /// </summary>
    public override void OnSuspend() {
        Save((success) => {
            Debug.Log("Suspend: Save success: " + success);
        });

        _pushNotifications.ScheduleEngagementNotifications();

        _pushNotifications.ScheduleTicketNotification(_playFabManager);

        Dictionary<string, object> attr = _adjustManager.GetAttributionAsDictionary();
        // "Menu" is logged when no instance or chapter is active. The chapter detail keys are
        // added only when a chapter is active.
        attr.Add("chapter", mainRalraniaInstance == null || mainRalraniaInstance.currentChapter == null ? "Menu" : mainRalraniaInstance.currentChapter.FullTitle);

		if (mainRalraniaInstance != null && mainRalraniaInstance.currentChapter != null) {
			attr.Add ("chapter_num", _episodeInProgress.ToString () + "-" + _chapterInProgress.ToString ());
			attr.Add("latest_script", RalraniaNightDraftPlayer.latestScript);
			attr.Add("latest_choice", RalraniaNightDraftPlayer.latestNightDraftChoice);
			attr.Add("latest_option_selected", RalraniaNightDraftPlayer.latestNightDraftChoiceOptionSelected);
		}

        _appEventLogger.LogEvent("game_suspended", attr);

        if (_isEpisodeInProgress) {
            // The flag is true only when both indices are 5 or more. For example, episode 5
            // chapter 5 passes true, while episode 5 chapter 2 passes false.
            _pushNotifications.ScheduleQuitGameNotification(_chapterInProgress >= 5 && _episodeInProgress >= 5);
        }

        if (mainRalraniaInstance != null) {
            // Time.timeScale is set to 0 only if the instance was running, so a game the player
            // had already paused is left alone.
            _wasPaused = mainRalraniaInstance.Paused;

            if (!_wasPaused) {
                mainRalraniaInstance.Paused = true;
                Time.timeScale = 0f;
            }
        }

        ironSourceManager.SetPaused(true);
    }

    public override void OnResume() {
        // Clears delivered notifications and re-creates the PlayFab manager if the session dropped
        // while the app was in the background.
        _pushNotifications.ClearNotifications();

        ReconnectPlayFab();

        ironSourceManager.SetPaused(false);

        // Unpauses only if the game was running at suspend. If no instance existed then,
        // _wasPaused keeps its earlier value.
        if (mainRalraniaInstance != null && !_wasPaused) {
            mainRalraniaInstance.Paused = false;
            Time.timeScale = 1f;
        }
    }

    public override void Update(float delta) {
        // Only in debug builds, touching with three or more fingers runs the game at 8x speed.
        // Lifting them restores normal speed on the next frame.
        if (Debug.isDebugBuild) {
            if (Input.touchCount >= 3) {
                Time.timeScale = 8f;
            } else {
                Time.timeScale = 1f;
            }
        }
    }

    /// <summary>
    /// Writes only the audio flags into the main data and saves it. _mainLoadedData must already be
    /// loaded, since it is not null-checked here.
    /// </summary>
    public void SaveSettings(SaveCallback<RalraniaMainSaveData> callback) {
        _mainLoadedData.audioSettings.effectsEnabled = _audioManager.EffectsEnabled;
        _mainLoadedData.audioSettings.musicEnabled = _audioManager.MusicEnabled;

        _mainSaveInterface.SaveAsync<RalraniaMainSaveData>(_mainLoadedData, callback);
    }

    /// <summary>
    /// If main data has not loaded yet, nothing is saved and the callback is never invoked.
    /// </summary>
    public void Save(SaveCallback<RalraniaMainSaveData> callback) {
        if (_mainLoadedData != null) {
            // The temp snapshot is written only mid-chapter and when the instance allows autosave.
            // Once the in-progress indices are reset to -1, Save no longer recreates the temp
            // file.
            if (mainRalraniaInstance != null && !mainRalraniaInstance.disableAutoSave && _isEpisodeInProgress) {
                // A fresh RalraniaSaveData is built on every save, so fields from an earlier temp
                // snapshot do not carry over.
                _tempLoadedData = new RalraniaSaveData();
                // Progress is saved with true here, while the canon copy in
                // UpdateGameStateFromInstance uses false.
                _tempLoadedData.variableBlobs = mainRalraniaInstance.variables.ToSaveData();
                _tempLoadedData.progressBlobs = mainRalraniaInstance.progressionManager.ToSaveData(true);
                _tempLoadedData.achievementsData = mainRalraniaInstance.achievementsManager.ToSaveData();
                _tempLoadedData.nsChoiceBlobs = mainRalraniaInstance.choiceRecords;
                _tempLoadedData.environmentHint = mainRalraniaInstance.savedEnvironmentHint;
                // Captures the state of every AudioSource in the loaded scenes, so a resume can
                // restore what was playing.
                _tempLoadedData.audioSourceStates.GetDataFromAudioSources(Object.FindObjectsOfType<AudioSource>());

                _tempSaveInterface.SaveAsync<RalraniaSaveData>(_tempLoadedData, (success) => {
                    Debug.Log("Temp data save success: " + success);
                });
            }

            // The main save is always written after the temp snapshot request, with the in-memory
            // state mirrored field by field.
            _mainLoadedData.currentEpisodeIndex = _nextEpisode;
            _mainLoadedData.currentChapterIndex = _nextChapter;
            _mainLoadedData.episodeInProgress = _episodeInProgress;
            _mainLoadedData.chapterInProgress = _chapterInProgress;
            _mainLoadedData.audioSettings.effectsEnabled = _audioManager.EffectsEnabled;
            _mainLoadedData.audioSettings.musicEnabled = _audioManager.MusicEnabled;
            // New lists are built so later changes to the in-memory collections do not alter the
            // data held for saving.
            _mainLoadedData.unlockedChapterSettings.unlockedChapterHashes = new List<string>(_unlockedChapterManager.GetAllUnlockedChapterHashes());
            _mainLoadedData.disableAchievementModeWarning = _disableAchievementModeWarning;
            _mainLoadedData.hasLoadedAppForFirstTime = _hasLoadedAppForFirstTime;
            _mainLoadedData.achievementsData = _achievementManager.ToSaveData();
            _mainLoadedData.hasUserRatedApp = hasUserRatedApp;
            _mainLoadedData.hasUserEnabledNotifications = hasUserEnabledNotifications;
            _mainLoadedData.chaptersWherePromptWasSeen = new List<int>();
            if(chaptersWhereAPromptWasSeen != null){
                _mainLoadedData.chaptersWherePromptWasSeen.AddRange(chaptersWhereAPromptWasSeen);
            }

            _mainSaveInterface.SaveAsync<RalraniaMainSaveData>(_mainLoadedData, callback);
        }
    }

    /// <summary>
    /// Resets the in-memory progress and prompt flags to fresh-start values alongside the two
    /// delete requests, then reloads the game. Audio settings and achievements are not reset here.
    /// </summary>
    public void DeleteSaves() {
        _mainSaveInterface.DeleteAsync((s) => {
			
        });

        _tempSaveInterface.DeleteAsync((s) => {
			
        });

        _nextEpisode = 0;
        _nextChapter = 0;
        _episodeInProgress = _chapterInProgress = -1;
        hasUserRatedApp = false;
        hasUserEnabledNotifications = false;
        chaptersWhereAPromptWasSeen = new List<int>();
        _currentChapter = null;

        RalraniaGameReloader.ReloadGame();
    }

    /// <summary>
    /// Drops only the mid-chapter snapshot and reloads, so the next start cannot resume a chapter.
    /// The main save is left as it is.
    /// </summary>
    public void DeleteTemp() {
		
        _tempSaveInterface.DeleteAsync((s) => {
			
        });

        RalraniaGameReloader.ReloadGame();
    }

    public static RalraniaGameController tempMain = null;

    /// <summary>
    /// Only whether data is null decides the branch; the success flag is not read. With data, state
    /// is restored and the temp snapshot picks resume or menu. Without it, fresh defaults are saved
    /// and episode 0 chapter 0 starts directly.
    /// </summary>
    public void OnFirstDataLoad(bool success, RalraniaMainSaveData data) {
        if (data != null) {
            _mainLoadedData = data.Copy<RalraniaMainSaveData>();
            _nextEpisode = _mainLoadedData.currentEpisodeIndex;
            _nextChapter = _mainLoadedData.currentChapterIndex;
            _episodeInProgress = _mainLoadedData.episodeInProgress;
            _chapterInProgress = _mainLoadedData.chapterInProgress;
            // Canon progress is built from the loaded progress blobs and is what the menus and
            // replay checks read.
            _canonProgress = new ProgressionManager( null, data.progressBlobs);
            _audioManager.EffectsEnabled = _mainLoadedData.audioSettings.effectsEnabled;
            _audioManager.MusicEnabled = _mainLoadedData.audioSettings.musicEnabled;
            _unlockedChapterManager.SetAllUnlockedChapterHashes(_mainLoadedData.unlockedChapterSettings.unlockedChapterHashes);
            _disableAchievementModeWarning = _mainLoadedData.disableAchievementModeWarning;
            _hasLoadedAppForFirstTime = _mainLoadedData.hasLoadedAppForFirstTime;
            _achievementManager = new RalraniaAchievementManager(_mainLoadedData.achievementsData);
            hasUserEnabledNotifications = _mainLoadedData.hasUserEnabledNotifications;
            hasUserRatedApp = _mainLoadedData.hasUserRatedApp;

            chaptersWhereAPromptWasSeen = new List<int>();
            if(_mainLoadedData.chaptersWherePromptWasSeen != null){
                chaptersWhereAPromptWasSeen.AddRange(_mainLoadedData.chaptersWherePromptWasSeen);
            }

            Debug.Log("Loaded successfully");

            // No snapshot means the menu is shown, after the splash sequence finishes if one is in
            // the scene.
            if (_tempLoadedData == null) {
                SplashScreenLogoSequence splashScreen = Object.FindObjectOfType<SplashScreenLogoSequence>();

                if (splashScreen) {
                    splashScreen.RegisterCompleteCallback(() => {
                        LoadMainMenu();
                    });
                } else {
                    LoadMainMenu();
                }
            } else {
                // Resume path: the saved in-progress indices pick the episode and chapter. They
                // must be valid indices whenever a temp snapshot exists.
                MainEpisodeList.Request((episodes) => {
                    RalraniaEpisode ep = episodes.Episodes[_episodeInProgress];
                    RalraniaChapter chap = ep.Chapters[_chapterInProgress];

                    // Resumes are free and unlocked, with both ticket prices at 0.
                    RalraniaChapterPlayData playData = new RalraniaChapterPlayData {
                        episodeObject = ep,
                        chapterObject = chap,
                        isResuming = true,
                        chapterIndex = _chapterInProgress,
                        episodeIndex = _episodeInProgress,
                        isLocked = false,
                        price = new RalraniaChapterPrice() {
                            FirstPlayTicketPrice = 0,
                            ReplayTicketPrice = 0
                        }
                    };

                    // Achievement state is loaded here but not on the first-run path, which uses
                    // an empty array.
                    playData.LoadAchievementState(_achievementManager);

                    SplashScreenLogoSequence splashScreen = Object.FindObjectOfType<SplashScreenLogoSequence>();

                    if (splashScreen) {
                        splashScreen.RegisterCompleteCallback(() => {
                            LoadGameInstanceForChapter(playData);
                        });
                    } else {
                        LoadGameInstanceForChapter(playData);
                    }
                });
            }
        } else {
            // First run: the defaults are saved before the first chapter starts, so a main save
            // file exists from the start.
            Debug.Log("No save data. Creating new files.");
            _mainLoadedData = new RalraniaMainSaveData();
            _canonProgress = new ProgressionManager(null);
            _achievementManager = new RalraniaAchievementManager();
            _audioManager.EffectsEnabled = true;
            _audioManager.MusicEnabled = true;
            _disableAchievementModeWarning = false;
            _hasLoadedAppForFirstTime = false;
            chaptersWhereAPromptWasSeen = new List<int>();

            Save((s) => {
                Debug.Log("First save success: " + s);
            });

            // A new player skips the menu and goes straight into episode 0 chapter 0, free of
            // tickets.
            MainEpisodeList.Request((episodes) => {
                RalraniaEpisode ep = episodes.Episodes[0];
                RalraniaChapter chap = ep.Chapters[0];

                RalraniaChapterPlayData playData = new RalraniaChapterPlayData {
                    episodeObject = ep,
                    chapterObject = chap,
                    unlockedAchievements = new bool[0],
                    isResuming = false,
                    chapterIndex = 0,
                    episodeIndex = 0,
                    isLocked = false,
                    price = new RalraniaChapterPrice() {
                        FirstPlayTicketPrice = 0,
                        ReplayTicketPrice = 0
                    }
                };

                SplashScreenLogoSequence splashScreen = Object.FindObjectOfType<SplashScreenLogoSequence>();

                if (splashScreen) {
                    splashScreen.RegisterCompleteCallback(() => {
                        LoadGameInstanceForChapter(playData);
                    });
                } else {
                    LoadGameInstanceForChapter(playData);
                }
            });
        }
    }

    /// <summary>
    /// Loads the menu scene additively over the current scenes. Once loaded, it wires play requests
    /// into LoadGameInstanceForChapter, passes in progress and achievements, runs the optional
    /// callback, and fades out the splash.
    /// </summary>
    public void LoadMainMenu(System.Action onMainMenuLoaded = null) {
        AsyncHelper.StartCoroutine(SceneManager.LoadSceneAsync("HomeMenu", LoadSceneMode.Additive), () => {
            Debug.Log("Loading Main Menu");
            RalraniaMainMenu mainMenu = Object.FindObjectOfType<RalraniaMainMenu>();

            if (mainMenu != null) {
                // Kept so LoadGameInstanceForChapter can fade this music out across the menu
                // unload.
                _menuAudio = mainMenu.MusicSource;
                mainMenu.onPlayEpisode += LoadGameInstanceForChapter;
                mainMenu.Setup(_canonProgress, _achievementManager, _nextEpisode, _nextChapter, _episodeInProgress, _chapterInProgress);
            } else {
                Debug.LogError("Could not find RalraniaMainMenu!");
            }

            // Device registration runs again on every menu load, as well as in the constructor.
            _pushNotifications.RegisterDevice();

            if (onMainMenuLoaded != null) {
                onMainMenuLoaded();
            }

            Debug.Log("Trying to hide splash screen");
            // The splash is faded and destroyed only after the menu is set up, so the menu is
            // ready when it shows.
            SplashScreenLogoSequence splashScreen = Object.FindObjectOfType<SplashScreenLogoSequence>();

            if (splashScreen != null) {
                Debug.LogFormat("SplashScreen is {0}", splashScreen);
                splashScreen.DestroyAfterFade();
            }
        });
    }

    /// <summary>
    /// Works like LoadMainMenu for the summary scene. Both of its buttons route to
    /// LoadGameInstanceForChapter, and the screen fades in from the color card at the end.
    /// </summary>
    public void LoadChapterSummaryMenu(int lastEpisodeIndex, int lastChapterIndex, int nextEpisodeIndex, int nextChapterIndex, System.Action onMenuLoaded = null) {
        AsyncHelper.StartCoroutine(SceneManager.LoadSceneAsync("ChapterSummaryMenu", LoadSceneMode.Additive), () => {
            RalraniaSummaryMenu summaryMenu = Object.FindObjectOfType<RalraniaSummaryMenu>();

            if (summaryMenu != null) {
                summaryMenu.onPlayNextChapter += LoadGameInstanceForChapter;
                summaryMenu.onReplayLastChapter += LoadGameInstanceForChapter;
                summaryMenu.Setup(_canonProgress, _achievementManager, lastEpisodeIndex, lastChapterIndex, nextEpisodeIndex, nextChapterIndex);
            } else {
                Debug.LogError("Could not find RalraniaSummaryMenu!");
            }

            if (onMenuLoaded != null) {
                onMenuLoaded();
            }

            ColorCard.FadeToPicture();
        });
    }

    /// <summary>
    /// Records the chapter as in progress and unlocked, saves, then fades to black and builds a
    /// game instance. Any loaded menu scene is unloaded before the session begins. A null chapter
    /// object only logs an error.
    /// </summary>
    private void LoadGameInstanceForChapter(RalraniaChapterPlayData playData) {
        Debug.LogFormat("Chapter load initiated: EP{0} CH{1}  resuming: {2}", playData.episodeIndex, playData.chapterIndex, playData.isResuming);

        RalraniaChapter chapter = playData.chapterObject;

        if (chapter != null) {
            Debug.Log("Begin Playing Chapter: " + chapter.FullChapterReference);
            // The indices are set before Save, so the main save marks this chapter as in progress
            // and a suspend can write a temp snapshot for it.
            _currentChapter = chapter;
            _episodeInProgress = playData.episodeIndex;
            _chapterInProgress = playData.chapterIndex;

            // Unlocking before the save means the next start of this chapter costs the replay
            // price in GetTicketsRequiredToStartChapter.
            UnlockedChapters.UnlockChapter(chapter.id);
            Save((success) => {
                Debug.LogFormat("Unlock Chapter {0}: Save Success.", chapter.FullChapterReference);
            });

            AsyncHelper.StartCoroutine(ColorCard.FadeToBlack(), (c) => {
                RalraniaGameInstance game;

                // Resumes build from the temp snapshot and log resume_chapter. New plays log
                // replay_chapter if canon progress has already passed the chapter node, and
                // play_chapter otherwise.
                if (playData.isResuming) {
                    game = new RalraniaGameInstance(chapter, mainCharacterID, _tempLoadedData, _playFabManager, false);
                    _appEventLogger.LogEvent("resume_chapter", new Dictionary<string, object> {
                        {"chapter_num", playData.episodeIndex.ToString() + "-" + playData.chapterIndex.ToString()},
                        {"chapter", chapter.FullTitle}
                    });
                } else {
                    // New plays start from the canon main save, cast to RalraniaSaveData. Resumes
                    // start from the temp snapshot.
                    game = new RalraniaGameInstance(chapter, mainCharacterID, (RalraniaSaveData)_mainLoadedData, _playFabManager, true);

                    if (_canonProgress.IsProgressNodePassed(chapter.chapterNode)) {
                        _appEventLogger.LogEvent("replay_chapter", new Dictionary<string, object> {
                            {"chapter_num", playData.episodeIndex.ToString() + "-" + playData.chapterIndex.ToString()},
                            {"chapter", chapter.FullTitle}
                        });
                    } else {
                        _appEventLogger.LogEvent("play_chapter", new Dictionary<string, object> {
                            {"chapter_num", playData.episodeIndex.ToString() + "-" + playData.chapterIndex.ToString()},
                            {"chapter", chapter.FullTitle}
                        });
                    }
                }

                SplashScreenLogoSequence splashScreen = Object.FindObjectOfType<SplashScreenLogoSequence>();
                if (splashScreen != null) {
                    splashScreen.DestroyImmediately();
                }

                // Back-button actions registered by the menus are dropped before the session
                // begins.
                BackButtonManager.Instance.ClearAllActions();

                // The session begins only after whichever menu scene is loaded has finished
                // unloading, or at once when neither is loaded.
                if (SceneManager.GetSceneByName("HomeMenu").isLoaded) {
                    if (_menuAudio != null) {
                        // The music object is kept out of the scene unload so it can fade to
                        // silence over 3 seconds, and is destroyed after the fade.
                        GameObject.DontDestroyOnLoad(_menuAudio.gameObject);
                        AsyncHelper.StartCoroutine(_menuAudio.Fade(0f, 3f), () => {
                            Object.Destroy(_menuAudio.gameObject);
                        });
                    }

                    AsyncHelper.StartCoroutine(SceneManager.UnloadSceneAsync("HomeMenu"), () => {
                        _sessionManager.BeginSession(game);
                    });
                } else if (SceneManager.GetSceneByName("ChapterSummaryMenu").isLoaded) {
                    AsyncHelper.StartCoroutine(SceneManager.UnloadSceneAsync("ChapterSummaryMenu"), () => {
                        _sessionManager.BeginSession(game);
                    });
                } else {
                    _sessionManager.BeginSession(game);
                }
            });
        } else {
            Debug.LogErrorFormat("CHAPTER NOT FOUND!  EP{0} CH{1}", playData.episodeIndex, playData.chapterIndex);
        }
    }

    /// <summary>
    /// Registers for push, records that the player enabled notifications, and persists that flag.
    /// </summary>
    public void RegisterForRemotePush() {
        _pushNotifications.RegisterDevice();
        _pushNotifications.CheckForDeviceTokenAndRegister();
        hasUserEnabledNotifications = true;

        Save((success) => {

        });
    }

    public void OpenReviewPage() {
        Application.OpenURL("https://itunes.apple.com/app/oxenfree/id1238336704");
    }

    /// <summary>
    /// Starts the quit sequence on the AsyncHelper runner and returns its coroutine so callers can
    /// wait on it.
    /// </summary>
    public Coroutine QuitChapter() {
        return AsyncHelper.StartCoroutine(_QuitChapter());
    }

    private IEnumerator _QuitChapter() {
        // The chapter label is taken before the indices are cleared, so the exit event still names
        // the chapter. For example, episode 1 chapter 3 gives "1-3".
        string quitChapterNum = _episodeInProgress.ToString() + "-" + _chapterInProgress.ToString();
        // The indices are cleared before Save, so the main save shows no chapter in progress and
        // Save writes no new temp snapshot.
        _episodeInProgress = -1;
        _chapterInProgress = -1;

        // The snapshot is dropped so the next launch opens the menu instead of resuming this
        // chapter.
        RemoveTempData();
        // Coroutines tagged "game" are stopped both before and after the instance ends its
        // chapter, including any started while it ends.
        AsyncHelper.StopCoroutinesWithTag("game");

        Save((success) => {
            Debug.Log("Quit Episode: Save success: " + success);
        });

        // Waits for the instance's own chapter end before ending the session and loading the menu.
        yield return mainRalraniaInstance.EndChapter();

        AsyncHelper.StopCoroutinesWithTag("game");
        _sessionManager.EndSession();

        Debug.Log("Quitting chapter");
        LoadMainMenu();

        // The in-progress indices are -1 by now, so chapter_num uses the ones taken at the start.
        Dictionary<string, object> attr = _adjustManager.GetAttributionAsDictionary();
        attr.Add("chapter", mainRalraniaInstance == null || mainRalraniaInstance.currentChapter == null ? "Menu" : mainRalraniaInstance.currentChapter.FullTitle);

		if (mainRalraniaInstance != null && mainRalraniaInstance.currentChapter != null) { 
			attr.Add ("chapter_num", quitChapterNum);
			attr.Add ("latest_script", RalraniaNightDraftPlayer.latestScript);
			attr.Add ("latest_choice", RalraniaNightDraftPlayer.latestNightDraftChoice);
			attr.Add ("latest_option_selected", RalraniaNightDraftPlayer.latestNightDraftChoiceOptionSelected);
		}

        _appEventLogger.LogEvent("exit_chapter", attr);
    }

    public Coroutine EndChapter() {
        return AsyncHelper.StartCoroutine(_EndChapter());
    }

    /// <summary>
    /// Ends a completed chapter. When its progression node is still active, the node is ended, the
    /// full instance state becomes canon, and the next chapter advances. Otherwise only
    /// achievements are kept. It then clears the in-progress state, saves, ends the session and
    /// opens the summary menu.
    /// </summary>
    public IEnumerator _EndChapter() {
        // Don't allow an active conversation to interfere with chapter ending navigation
        mainRalraniaInstance.EndConversation();

        // The finished chapter's indices are kept for the summary menu, because the fields are
        // reset below.
        int lastEpisode = _episodeInProgress;
        int lastChapter = _chapterInProgress;
        int immediateNextEpisode = lastEpisode;
        int immediateNextChapter = lastChapter + 1;

        if (immediateNextChapter > 5) {
            immediateNextEpisode++;
            immediateNextChapter = 0;
        }

        // Only the first pass through a chapter advances progress, since a replayed chapter's node
        // is no longer active.
        if (mainRalraniaInstance.progressionManager.IsProgressNodeActive(_currentChapter.chapterNode)) {
            mainRalraniaInstance.progressionManager.GetTracker(_currentChapter.chapterNode.mapRef).TriggerEnd("default");
            UpdateGameStateFromInstance(mainRalraniaInstance, true);

            Debug.Log("Progressed chapter. current: " + _canonProgress.GetTracker(_currentChapter.chapterNode.mapRef).currentState.currentNode.name);
            // Chapters run from index 0 to 5 within an episode. For example, next 2-5 becomes 3-0,
            // and next 2-4 becomes 2-5.
            _nextChapter++;

            if (_nextChapter > 5) {
                _nextEpisode++;
                _nextChapter = 0;
            }
        } else {
            UpdateGameStateFromInstance(mainRalraniaInstance, false);
        }

        // Cleared before Save, so the main save shows no chapter in progress and no new temp
        // snapshot is written.
        _episodeInProgress = -1;
        _chapterInProgress = -1;

        RemoveTempData();

        Save((success) => {
            Debug.Log("Episode End: Save success: " + success);
        });

        yield return mainRalraniaInstance.EndChapter();

        AsyncHelper.StopCoroutinesWithTag("game");
        _sessionManager.EndSession();

        Debug.Log("Ending chapter");
        LoadChapterSummaryMenu(lastEpisode, lastChapter, _nextEpisode, _nextChapter);
    }

    /// <summary>
    /// With updateAllData, progress, variables and choices from the instance replace the canon
    /// data, and canon progress is rebuilt from it. Achievements are copied in both cases, and the
    /// achievement manager is rebuilt from the saved form.
    /// </summary>
    private void UpdateGameStateFromInstance(RalraniaGameInstance inst, bool updateAllData) {
        if (updateAllData) {
            _mainLoadedData.progressBlobs = inst.progressionManager.ToSaveData(false);
            _mainLoadedData.variableBlobs = inst.variables.ToSaveData();
            _mainLoadedData.nsChoiceBlobs = inst.choiceRecords;
            _canonProgress = new ProgressionManager(null, _mainLoadedData.progressBlobs);
        }

        _mainLoadedData.achievementsData = inst.achievementsManager.ToSaveData();
        _achievementManager = new RalraniaAchievementManager(_mainLoadedData.achievementsData);
    }

    private void RemoveTempData() {
		_tempLoadedData = null;

        _tempSaveInterface.DeleteAsync((success) => {
            Debug.Log("Temp delete success: " + success);
        });
    }

    public override void BeginDebug() {
        RalraniaGameInstance.current.DebugBegin();
    }

    /// <summary>
    /// A chapter that has ever been started is unlocked, so it costs the replay price. A chapter
    /// that has never been started costs the first-play price.
    /// </summary>
    public uint GetTicketsRequiredToStartChapter(RalraniaChapter chapter) {
        if (UnlockedChapters.IsChapterUnlocked(chapter.id)) {
            return chapter.Price.ReplayTicketPrice;
        }

        return chapter.Price.FirstPlayTicketPrice;
    }

    /// <summary>
    /// Counts achievements from the canon manager, which is rebuilt on load and at chapter end.
    /// </summary>
    public int GetUnlockedAchievementCount() {
        return _achievementManager.GetUnlockedAchievementCount();
    }
}
