/*
 * Keeps the state of one chapter run: the variable, progression, choice and achievement managers
 * restored from save data, a shot manager that presents dialogue, and a growable pool of global
 * sound-effect sources. Begin makes this the static current instance. It then loads the chapter
 * scene behind the additive Loading scene and, once the load finishes, sets up audio, resets
 * progress when starting from the beginning, and starts every ProgressBehaviour. Dialogue, choice,
 * fog and background calls are forwarded to whichever shot is current. EndChapter clears the shot
 * and unloads the journal, pause-menu and chapter scenes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Ralrania.IronSourceInterface;
using Ralrania.PlayFabInterface;
using VelveZo.AssetBundleManagement;
using VelveZo.Core;
using VelveZo.Core.GameInstancing;
using VelveZo.NightDraft;
using VelveZo.Progression;
using VelveZo.Save;
using VelveZo.Variables;
using UnityEngine;
using UnityEngine.SceneManagement;

public class RalraniaGameInstance : GameInstance
{
    /// <summary>
    /// Created in both constructors; the forwarding methods below use it without a null check.
    /// </summary>
    private RalraniaShotManager _shotManager;
    private RalraniaMainMenu _mainMenu;

    /// <summary>
    /// The scene most recently loaded with overwrite. LoadScene unloads it before loading the next
    /// one, and EndChapter resets it to a default Scene so later IsValid checks fail.
    /// </summary>
    private Scene _currentScene;

    /// <summary>
    /// True when the restored progress has already passed this chapter's node. The first
    /// constructor leaves it false.
    /// </summary>
    private bool _isReplay;

    /// <summary>
    /// SetBustBackground stores the sprite here and also applies it. SetBustFog only stores its
    /// flag here and does not touch the current shot.
    /// </summary>
    public Sprite bustBGImage;
    public bool bustShowFog;

    public bool disableAutoSave;
    
    /// <summary>
    /// Creates a proxy instance on first access when none exists, using only the main-character
    /// constructor. It also assigns the base GameInstance.current, so both statics refer to the
    /// same object. The proxy has no chapter and no loaded save data.
    /// </summary>
    public static RalraniaGameInstance current
    {
        get
        {
            if (_current == null)
            {
                Debug.LogWarning("No RalraniaGameInstance is available; creating proxy RalraniaGameInstance. " +
                                 "Please start the game from GameManager.unity in the future.");
                GameInstance.current = _current = new RalraniaGameInstance("612781639");
            }

            return _current;
        }
    }

    /// <summary>
    /// Lets callers test for an instance without triggering the proxy creation in current.
    /// </summary>
    public static bool currentExists
    {
        get { return _current != null; }
    }

    private RalraniaChapter _currentChapter;

    /// <summary>
    /// These start as empty lambdas so they can be invoked without null checks. Begin fires after
    /// the previous chapter scene is unloaded, and End fires from LevelLoadedCallback once the new
    /// scene is active.
    /// </summary>
    public System.Action OnSceneLoadingBegin = () => { };
    public System.Action OnSceneLoadingEnd = () => { };

    // We want external access but don't need the right to set this
    public Ralrania.PlayFabInterface.PlayFabManager playfabManager { get { return _playfabManager; } }
    private RalraniaAchievementManager _achievementsManager;

    /// <summary>
    /// Read only by PrepareIfStartingFromBeginning. The first constructor always sets it to true.
    /// </summary>
    private bool _isAtBeginning;
    
    /// <summary>
    /// Created in SetupAudio. Every pooled source is parented under it, and PlaySFX adds to the
    /// pool.
    /// </summary>
    private Transform _globalAudioPoolParent;
    private readonly List<AudioSource> _globalAudioSourcePool = new List<AudioSource>();
    /// <summary>
    /// The number of sources SetupAudio creates up front. PlaySFX adds more one at a time when all
    /// are busy, and nothing removes them.
    /// </summary>
    private int _defaultAudioClipPoolSize = 4;
    private string _mainCharacterID = string.Empty;
    /// <summary>
    /// Updated by PlayLine and handed to each new character shot in ShowShot, so the speaker
    /// carries over when the shot changes.
    /// </summary>
    private string _lastCharToTalk = string.Empty;
    /// <summary>
    /// Holds at most one blob per script name, because RecordChoice looks a script up before adding
    /// a new blob.
    /// </summary>
    private List<JalriRixChoiceRecordBlob> _choiceRecords = new List<JalriRixChoiceRecordBlob>();
    private PlayFabManager _playfabManager;
    private IronSourceManager _ironSourceManager;

    private UILoadingBar _currentLoadingBar;
    /// <summary>
    /// Set only when SetBackgroundSprite finds no shot that can take the sprite. ShowShot then
    /// applies it to every later character shot, since nothing here clears it.
    /// </summary>
    private Sprite _currentBackgroundSprite;
    public string savedEnvironmentHint = string.Empty;

    /// <summary>
    /// Static, so the list found once is reused by later instances. It is searched again only while
    /// it compares equal to null, which in Unity includes a destroyed object.
    /// </summary>
    private static JournalShotList _journalShots;

    public RalraniaGameInstance
    (string mainCharacterID, Ralrania.PlayFabInterface.PlayFabManager playfab = null)
    {
        // Uses the supplied PlayFab manager when given, otherwise builds a new one.
        _playfabManager = playfab ?? new Ralrania.PlayFabInterface.PlayFabManager("PLAYFAB_TITLE_ID");
        // Without a GameManager the IronSource manager stays null. LoadScene calls it when the
        // player has no ad-free currency.
        if (GameManager.main != null)
        {
            var controller = (RalraniaGameController) GameManager.main.gameController;
            _ironSourceManager = controller.ironSourceManager;
        }
        _mainCharacterID = mainCharacterID;
        _shotManager = new RalraniaShotManager();

        // Fresh managers with no saved blobs, so this instance starts with empty variables and
        // progress.
        _variables = new GameVariableStateManager();
        _progressionManager = new ProgressionManager(CreateDraftPlayer);
        _achievementsManager = new RalraniaAchievementManager();
        _isAtBeginning = true;

        _isReplay = false;
    }

    /// <summary>
    /// Requires GameManager.main with a RalraniaGameController; the cast below throws otherwise. It
    /// also requires a non-null chapter, whose chapterNode is read. The base constructor receives
    /// loadData as passed, before any null substitution.
    /// </summary>
    public RalraniaGameInstance(RalraniaChapter chapter, string mainCharacterID, RalraniaSaveData loadData, Ralrania.PlayFabInterface.PlayFabManager playfab,
        bool isStartingFromBeginning) : base(loadData)
    {
        if (loadData == null)
        {
            // A null save is replaced by a new RalraniaSaveData, so the reads below come from that
            // object instead of throwing.
            loadData = new RalraniaSaveData();
        }

        _isAtBeginning = isStartingFromBeginning;
        _playfabManager = playfab;
        var controller = (RalraniaGameController)GameManager.main.gameController;
        _ironSourceManager = controller.ironSourceManager;
        _mainCharacterID = mainCharacterID;
        _shotManager = new RalraniaShotManager();
        // The list is copied, but the blob objects inside it are the same ones the save data
        // holds.
        _choiceRecords = new List<JalriRixChoiceRecordBlob>(loadData.nsChoiceBlobs);

        _variables = new GameVariableStateManager(loadData == null
            ? new List<GameVariableSaveBlob>()
            : loadData.variableBlobs);
        _progressionManager = new ProgressionManager(CreateDraftPlayer,
            loadData == null ? new List<ProgressMapSaveBlob>() : loadData.progressBlobs);

        _achievementsManager = new RalraniaAchievementManager(loadData.achievementsData);
        
        _currentChapter = chapter;

        // Decides replay mode from the restored progress, before any scene or ProgressBehaviour
        // has started.
        _isReplay = _progressionManager.IsProgressNodePassed(chapter.chapterNode, false);

        savedEnvironmentHint = loadData.environmentHint;
    }

    public bool isReplaying
    {
        get { return _isReplay; }
    }

    public RalraniaChapter currentChapter
    {
        get { return _currentChapter; }
    }

    public List<JalriRixChoiceRecordBlob> choiceRecords
    {
        // Returns a new list, so callers cannot add or remove records. The blobs themselves are
        // still shared.
        get { return new List<JalriRixChoiceRecordBlob>(_choiceRecords); }
    }

    public RalraniaMainMenu mainMenu
    {
        // Falls back to finding the main menu in the loaded scenes when none was assigned.
        get
        {
            if (_mainMenu == null)
            {
                // Stays null if no active menu exists, and in that case the search repeats on the
                // next access.
                _mainMenu = UnityEngine.Object.FindObjectOfType<RalraniaMainMenu>();
            }

            return _mainMenu;
        }
        protected set { _mainMenu = value; }
    }

    public RalraniaShotManager shotManager
    {
        get { return _shotManager; }
    }

    public RalraniaAchievementManager achievementsManager { get { return _achievementsManager; } }

    public Ralrania.IronSourceInterface.IronSourceManager ironSourceManager { get { return _ironSourceManager; } }

    /// <summary>
    /// Subscribed to OnGamePause in SetupAudio. Sources that have been destroyed compare equal to
    /// null and are skipped.
    /// </summary>
    private void PauseGlobalAudio()
    {
        foreach (AudioSource s in _globalAudioSourcePool)
        {
            if (s != null)
            {
                s.Pause();
            }
        }
    }

    /// <summary>
    /// The counterpart of PauseGlobalAudio, subscribed to OnGameResume.
    /// </summary>
    private void ResumeGlobalAudio()
    {
        foreach (AudioSource s in _globalAudioSourcePool)
        {
            if (s != null)
            {
                s.UnPause();
            }
        }
    }

    public override void Begin()
    {
        // Needs _currentChapter, so it only works on an instance built with the chapter
        // constructor.
        base.Begin();
        _current = this;

        Resources.UnloadUnusedAssets();
        // The callback runs only after the chapter scene is loaded and the Loading scene has been
        // unloaded. The reset has to come before BeginAllProgressBehaviours so that behaviours
        // start from entry nodes with cleared draft variables.
        LoadScene(_currentChapter.chapterScene,
            () =>
            {
                SetupAudio();
                PrepareIfStartingFromBeginning();
                BeginAllProgressBehaviours();
            });
    }
    
    /// <summary>
    /// Runs the same startup steps as Begin without loading any scene, so it works on whatever
    /// scenes are already open.
    /// </summary>
    public void DebugBegin()
    {
        base.Begin();
        _current = this;
        SetupAudio();
        PrepareIfStartingFromBeginning();
        BeginAllProgressBehaviours();
    }

    public void BeginAllProgressBehaviours()
    {
        // Searches every loaded scene for active behaviours. Finding none is logged, and the
        // method then simply does nothing.
        ProgressBehaviour[] all = UnityEngine.Object.FindObjectsOfType<ProgressBehaviour>();
        if (all.Length == 0)
        {
            Debug.LogError("No progression managers found in this scene!");
        }

        foreach (ProgressBehaviour progressBehaviour in all)
        {
            progressBehaviour.Begin();
        }
    }

    // Reinitialize the progress and draft systems before beginning progression match
    private void PrepareIfStartingFromBeginning()
    {
        // Runs only on a fresh start. Each map's tracker is rolled back to its entry node, and
        // every variable in each node's draft bank is set to false. The same is then done for
        // draft players that stand alone. For example, a map with one draft node whose bank has
        // three entries produces one rollback and three SetState calls.
        if (_isAtBeginning)
        {
            Debug.Log("Beginning");
            ProgressBehaviour[] all = UnityEngine.Object.FindObjectsOfType<ProgressBehaviour>();
            if (all.Length == 0)
            {
                Debug.LogError("No progression managers found in this scene!");
            }

            foreach (ProgressBehaviour progressBehaviour in all)
            {
                Debug.Log("Rolling back tracker: " + progressBehaviour.map.name);
                progressionManager.RollBackTrackerTo(progressBehaviour.map.entryProgressNode);
                foreach (ProgressNode progressNode in progressBehaviour.map)
                {
                    if (progressNode.draft != null && progressNode.draft.variableBank != null)
                    {
                        foreach (GameVariableEntry entry in progressNode.draft.variableBank)
                        {
                            variables.SetState(progressNode.draft.variableBank, entry.id, false);
                        }
                    }
                }
            }

            RalraniaNightDraftPlayerBehaviour[] manualDraftPlayers =
                UnityEngine.Object.FindObjectsOfType<RalraniaNightDraftPlayerBehaviour>();

            foreach (RalraniaNightDraftPlayerBehaviour draftPlayer in manualDraftPlayers)
            {
                // The draft itself is dereferenced without a check, so each standalone draft
                // player must have one assigned.
                if (draftPlayer.draft.variableBank != null)
                {
                    foreach (GameVariableEntry entry in draftPlayer.draft.variableBank)
                    {
                        variables.SetState(draftPlayer.draft.variableBank, entry.id, false);
                    }
                }
            }
        }
    }

    private void SetupAudio()
    {
        // Each call creates a new parent object plus the default number of sources, and subscribes
        // the pause and resume handlers.
        GameObject audioGameObject = new GameObject("RalraniaAudio");
        _globalAudioPoolParent = audioGameObject.transform;
        for (int i = 0; i < _defaultAudioClipPoolSize; ++i)
        {
            _globalAudioSourcePool.Add(CreateGlobalAudioSource());
        }

        // Restores saved audio by matching each loaded AudioSource's GameObject name. Sources that
        // share a name all get the same volume and play state, and sources with no saved entry are
        // left alone.
        if (_currentSave != null && _currentSave is RalraniaSaveData)
        {
            // restore misc audio states
            AudioSource[] audioSources = UnityEngine.Object.FindObjectsOfType<AudioSource>();
            AudioSourceStates states = (_currentSave as RalraniaSaveData).audioSourceStates;
            foreach (AudioSource audioSource in audioSources)
            {
                if (states.GetState(audioSource.name) != null)
                {
                    AudioSourceStates.AudioSourceState currentState = states.GetState(audioSource.name);
                    audioSource.volume = currentState.vol;
                    if (currentState.playing)
                        audioSource.Play();
                    else
                        audioSource.Stop();
                }
            }
        }

        // Pooled sources created later by PlaySFX are also covered, because the handlers walk the
        // pool as it is at the time they run.
        OnGamePause += PauseGlobalAudio;
        OnGameResume += ResumeGlobalAudio;
    }

    public void SetBustOverrides(List<BustOverride> overrides)
    {
        _shotManager.bustOverrides = overrides;
    }

    public void RecordChoice(string scriptName, int nodeID, int selection)
    {
        // The lookup is an exact match on the script name. The first choice recorded for a script
        // creates and appends its blob.
        JalriRixChoiceRecordBlob record = _choiceRecords.Find(r => r.script == scriptName);
        if (record == null)
        {
            record = new JalriRixChoiceRecordBlob { script = scriptName };
            _choiceRecords.Add(record);
        }

        record.SetChoiceRecord(nodeID, selection);
    }

    public int GetChoiceRecord(string scriptName, int nodeID)
    {
        // Returns -1 for a script with no record. Otherwise the blob decides the value for the
        // node.
        JalriRixChoiceRecordBlob record = _choiceRecords.Find(r => r.script == scriptName);
        if (record == null)
            return -1;

        return record.GetChoiceRecord(nodeID);
    }

    /// <summary>
    /// Passed to ProgressionManager in both constructors as the factory for draft players.
    /// </summary>
    private RalraniaNightDraftPlayer CreateDraftPlayer(
        NightDraft draft,
        NightDraftDirector dir,
        System.Action<string> onComplete)
    {
        return new RalraniaNightDraftPlayer(draft, dir, onComplete);
    }

    /// <summary>
    /// Set by Begin, DebugBegin or the proxy in current, and shared across all code that reaches
    /// the instance statically.
    /// </summary>
    static private RalraniaGameInstance _current = null;

    // ========================================
    // Loading & level transition
    // ========================================
    public Coroutine LoadScene(AssetBundleScene assetBundleScene, Action callback = null)
    {
        // The returned coroutine can end before the scene is ready, because the actual loading
        // happens in PlayFab callbacks. Use the callback as the completion signal.
        return AsyncHelper.StartCoroutine(_LoadScene(assetBundleScene, callback));
    }

    private IEnumerator _LoadScene(AssetBundleScene assetBundleScene, Action callback)
    {
        // The additive Loading scene works as a lock. While it is loaded, a second request is
        // dropped with a warning and its callback never runs. Otherwise the Loading scene is
        // loaded first, its loading bar is looked up, and a fade is started.
        if (!SceneManager.GetSceneByName("Loading").isLoaded)
        {
            yield return AsyncHelper.StartCoroutine(SceneManager.LoadSceneAsync("Loading", LoadSceneMode.Additive), () =>
            {
                _currentLoadingBar = UnityEngine.Object.FindObjectOfType<UILoadingBar>();
                ColorCard.FadeToPicture(.25f, 0);
            }, string.Empty);
        }
        else
        {
            Debug.LogWarning(string.Format("Attempted to load two scenes at a time! Request to load scene {0} will not be made.", assetBundleScene.AssetName));
            yield break;
        }

        // The previous chapter scene is fully unloaded before OnSceneLoadingBegin fires.
        if (_currentScene.IsValid() && _currentScene.isLoaded)
        {
            Debug.Log("Unloading scene " + _currentScene.name + "...");
            yield return SceneManager.UnloadSceneAsync(_currentScene.name);
            Debug.Log("Unloading scene " + _currentScene.name + " completed!");
        }

        OnSceneLoadingBegin();

        Debug.Log("Loading asset bundle scene " + assetBundleScene.AssetName + "...");

        // Waits for PlayFab to initialize and then checks for ad-free currency. Without that
        // currency a rewarded video is requested, and loading carries on in the same callback
        // without waiting for the video.
        playfabManager.IsInitialized(() =>
        {
            playfabManager.economy.HasAdFreeCurrency(loadDirectlyIntoScene =>
            {
                if (!loadDirectlyIntoScene)
                {
                    ironSourceManager.ShowRewardedVideo(PlacementName.DefaultRewardedVideo);
                }
                // Check to see if scene exists in the build without asset bundle loading
                bool assetBundleNeedsLoading = true;
                // Compares each build scene's file name without extension to the asset name. For
                // example, "Assets/Scenes/Chapter1.unity" becomes "Chapter1". A match means the
                // scene ships in the build and no bundle is needed.
                for (int i = 0; i < SceneManager.sceneCountInBuildSettings; i++)
                {
                    string scenePath = SceneUtility.GetScenePathByBuildIndex(i);
                    string sceneName = Path.GetFileNameWithoutExtension(scenePath);
                    if (sceneName == assetBundleScene.AssetName)
                    {
                        assetBundleNeedsLoading = false;
                        break;
                    }
                }

                if (!assetBundleNeedsLoading)
                {
                    Debug.Log(string.Format("Loading scene {0} through normal means", assetBundleScene.AssetName));
                    // The load from the build has no progress reporting, so the bar is set to full
                    // once it completes.
                    AsyncHelper.StartCoroutine(SceneManager.LoadSceneAsync(assetBundleScene.AssetName, LoadSceneMode.Additive), result =>
                    {
                        // Set active scene and shot
                        SceneManager.SetActiveScene(SceneManager.GetSceneByName(assetBundleScene.AssetName));
                        // The same sequence follows in both branches. The scene is activated, the
                        // fixed shot is preloaded, the loaded scene is recorded, the pause menu is
                        // added if absent, and the screen fades to black. The Loading scene is
                        // then unloaded and the picture fades back in.
                        UpdateLoadingProgress(1);
                        _shotManager.LoadShot("889009584");
                        LevelLoadedCallback(assetBundleScene);

                        if (!SceneManager.GetSceneByName("PauseMenu").isLoaded)
                        {
                            SceneManager.LoadSceneAsync("PauseMenu", LoadSceneMode.Additive);
                        }

                        AsyncHelper.StartCoroutine(ColorCard.FadeToBlack(.25f),
                            c =>
                            {
                                AsyncHelper.StartCoroutine(SceneManager.UnloadSceneAsync("Loading"),
                                    a =>
                                    {
                                        // Here the fade-in starts before the callback runs. The
                                        // bundle branch runs the callback first.
                                        ColorCard.FadeToPicture(.25f, .25f);
                                        if (callback != null)
                                        {
                                            callback();
                                        }
                                    }, string.Empty);
                                // The bar is cleared as soon as the Loading unload starts, so
                                // progress updates after this point are ignored.
                                _currentLoadingBar = null;
                            }, string.Empty);
                    }, string.Empty);
                }
                else
                {
                    // Bundle path. UpdateLoadingProgress is passed as the progress reporter, so
                    // the bar follows the request.
                    assetBundleScene.RequestSceneLoad(
                        () =>
                        {
                            SceneManager.SetActiveScene(SceneManager.GetSceneByName(assetBundleScene.AssetName));
                            Debug.Log("Loading asset bundle scene " + assetBundleScene.AssetName + " completed!");
                            _shotManager.LoadShot("889009584");
                            LevelLoadedCallback(assetBundleScene);

                            if (!SceneManager.GetSceneByName("PauseMenu").isLoaded)
                            {
                                SceneManager.LoadSceneAsync("PauseMenu", LoadSceneMode.Additive);
                            }

                            AsyncHelper.StartCoroutine(ColorCard.FadeToBlack(.25f),
                                c =>
                                {
                                    AsyncHelper.StartCoroutine(SceneManager.UnloadSceneAsync("Loading"),
                                        a =>
                                        {
                                            if (callback != null)
                                            {
                                                callback();
                                            }
                                            ColorCard.FadeToPicture(.25f, .25f);
                                        }, string.Empty);
                                    _currentLoadingBar = null;
                                }, string.Empty);
                        }, UpdateLoadingProgress);
                }
            });
        });
    }

    /// <summary>
    /// Ignores progress when no bar was found or after the bar has been cleared.
    /// </summary>
    private void UpdateLoadingProgress(float progress)
    {
        if (_currentLoadingBar != null)
        {
            _currentLoadingBar.SetProgress(progress);
        }
    }

    private void LevelLoadedCallback(AssetBundleScene assetBundleScene)
    {
        // Handlers run before _currentScene is updated, so during the event it still holds the
        // previous scene's value.
        OnSceneLoadingEnd();
        _currentScene = SceneManager.GetSceneByName(assetBundleScene.AssetName);
    }

    public Coroutine LoadJournalScene()
    {
        // Loads without overwrite, so the chapter scene stays loaded and _currentScene is
        // unchanged.
        return AsyncHelper.StartCoroutine(_LoadScene("JournalScene", false));
    }

    public void UnloadJournalScene()
    {
        if (SceneManager.GetSceneByName("JournalScene").isLoaded)
        {
            Debug.Log("Unloading JournalScene");
            SceneManager.UnloadSceneAsync("JournalScene");
        }
    }
    
    /// <summary>
    /// Unlike the asset-bundle path, this one uses no Loading-scene lock, fade or loading events.
    /// After loading, it unloads HomeMenu if it is open, and it does so even for the journal.
    /// </summary>
    private IEnumerator _LoadScene(string sceneName, bool overwriteCurrent = true)
    {
        if (overwriteCurrent && _currentScene.IsValid() && _currentScene.isLoaded)
        {
            Debug.Log("Unloading scene " + _currentScene.name);
            yield return SceneManager.UnloadSceneAsync(_currentScene.name);
        }

        Debug.Log("Loading Scene: " + sceneName);
        yield return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);

        //Check for HomeMenu being loaded and unload it if so
        if (SceneManager.GetSceneByName("HomeMenu").isLoaded)
        {
            SceneManager.UnloadSceneAsync("HomeMenu");
        }

        if (overwriteCurrent)
        {
            _currentScene = SceneManager.GetSceneByName(sceneName);
        }
    }

    // ========================================
    // Chapter logic
    // ========================================
    public Coroutine EndChapter()
    {
        // The shot is cleared at once, before the coroutine starts, so lines or choices played
        // during the unload find no shot.
        _shotManager.ClearShot();
        return AsyncHelper.StartCoroutine(_EndChapter());
    }

    public IEnumerator _EndChapter()
    {
        // The journal and pause menu are unloaded without waiting. Only the chapter scene's unload
        // is awaited.
        UnloadJournalScene();

        if (SceneManager.GetSceneByName("PauseMenu").isLoaded)
        {
            SceneManager.UnloadSceneAsync("PauseMenu");
        }

        if (_currentScene.IsValid() && _currentScene.isLoaded)
        {
            Debug.Log("Unloading Scene: " + _currentScene.name);
            if (_currentScene.isLoaded)
            {
                yield return SceneManager.UnloadSceneAsync(_currentScene.name);
            }

            // A default Scene is invalid, so later loads skip unloading it. The PanelCamera-tagged
            // object is destroyed along with the scene.
            _currentScene = new Scene();
            GameObject cameraGameObject = GameObject.FindGameObjectWithTag("PanelCamera");
            if (cameraGameObject)
                UnityEngine.Object.Destroy(cameraGameObject.gameObject);
        }
        else
        {
            // Logs why nothing was unloaded.
            Debug.Log("Not Unloading Scene: " + _currentScene.name);
            Debug.Log("  IsValid() = " + _currentScene.IsValid());
            Debug.Log("  isLoaded = " + _currentScene.isLoaded);
        }
    }

    // ========================================
    // Pass-through functions to the RalraniaShot system
    // ========================================
    public void SetBackgroundSprite(Sprite sprite, bool avoidSettingJournalImage = false)
    {
        // A character shot takes the sprite as its background, and a journal shot takes it as its
        // next image unless avoidSettingJournalImage is set. In every other case, including a
        // journal shot with that flag set, the sprite is kept for later character shots and a
        // warning is logged.
        if (_shotManager.currentShot != null && _shotManager.currentShot is RalraniaCharacterShot)
        {
            (_shotManager.currentShot as RalraniaCharacterShot).SetBackground(sprite);
        }
        else if (!avoidSettingJournalImage && _shotManager.currentShot != null &&
                 _shotManager.currentShot is RalraniaJournalShot)
        {
            (_shotManager.currentShot as RalraniaJournalShot).SetNextImageToUse(sprite);
        }
        else
        {
            _currentBackgroundSprite = sprite;
            Debug.LogWarning("Could not set BackgroundSprite; current shot is not a RalraniaCharacterShot or a RalraniaJournalShot");
        }
    }

    public void SetFogState(bool isFogOn)
    {
        // Shots that are not character shots ignore the fog state.
        if (_shotManager.currentShot != null && _shotManager.currentShot is RalraniaCharacterShot)
        {
            (_shotManager.currentShot as RalraniaCharacterShot).isFogEnabled = isFogOn;
        }
    }

    public void SetBustBackground(Sprite sprite, bool avoidSettingJournalImage = false)
    {
        bustBGImage = sprite;
        // The sprite is stored first, so the bust background is remembered even when no shot can
        // display it yet.
        SetBackgroundSprite(bustBGImage, avoidSettingJournalImage);
    }

    public void SetBustFog(bool isOn)
    {
        bustShowFog = isOn;
    }

    public void SetForegroundCharacter(string characterID)
    {
        if (_shotManager.currentShot != null && _shotManager.currentShot is RalraniaCharacterShot)
        {
            (_shotManager.currentShot as RalraniaCharacterShot).SetForegroundCharacter(characterID);
        }
    }

    public Coroutine PreloadShot(string shotID)
    {
        // Returns the shot manager's coroutine, so callers can yield until the shot is loaded.
        return _shotManager.LoadShot(shotID);
    }
    
    public void ShowShot(string shotID, RalraniaShotTransitionType transition)
    {
        // After the switch, a character shot receives the last speaker and any pending background
        // sprite. The prefab overload below does the same.
        _shotManager.ShowShot(shotID, transition);

        if (_shotManager.currentShot is RalraniaCharacterShot)
        {
            (_shotManager.currentShot as RalraniaCharacterShot).SetLastCharacterToTalk(_lastCharToTalk);
            
            if(_currentBackgroundSprite != null)
                (_shotManager.currentShot as RalraniaCharacterShot).SetBackground(_currentBackgroundSprite);
        }
    }

    public void ShowShot(RalraniaShot shotPrefab, RalraniaShotTransitionType transition)
    {
        _shotManager.ShowShot(shotPrefab, transition);
        
        if (_shotManager.currentShot is RalraniaCharacterShot)
        {
            (_shotManager.currentShot as RalraniaCharacterShot).SetLastCharacterToTalk(_lastCharToTalk);
            
            if (_currentBackgroundSprite != null)
            {
                (_shotManager.currentShot as RalraniaCharacterShot).SetBackground(_currentBackgroundSprite);
            }
        }
    }

    public void ShowJournalShot(bool titleVariant)
    {
        // The JournalShotList is looked up only while the cached value is missing. If none exists,
        // the call does nothing.
        if (_journalShots == null)
        {
            _journalShots = GameObject.FindObjectOfType<JournalShotList>();
        }

        if (_journalShots != null)
        {
            if (titleVariant)
            {
                _shotManager.ShowShot(_journalShots.titleShot, RalraniaShotTransitionType.Journal);
            }
            else
            {
                // PopShot supplies the next journal shot, and the title variant always uses
                // titleShot.
                _shotManager.ShowShot(_journalShots.PopShot(), RalraniaShotTransitionType.Journal);
            }
        }
    }

    public IEnumerator WaitForShotTransition()
    {
        // Returns the enumerator without starting it, so the caller must run or yield it.
        return _shotManager.WaitForTransition();
    }

    public IEnumerator WaitForShotTransition(float additionalWait)
    {
        // First waits the extra delay in scaled time, then runs the transition wait through
        // AsyncHelper.
        yield return new WaitForSeconds(additionalWait);
        yield return AsyncHelper.StartCoroutine(_shotManager.WaitForTransition(), "game");
    }

    public void PlayLine(DialogueLine line, Action onComplete)
    {
        // A null line still completes at once, so a caller waiting on onComplete does not stall.
        if (line == null)
        {
            Debug.LogError("RalraniaGameInstance.PlayLine was passed null!");
            onComplete();
            return;
        }
        
        if (_shotManager.currentShot != null)
        {

            _shotManager.currentShot.PlayLine(line, onComplete);
            // The speaker is recorded only when a shot takes the line, so ShowShot can restore it
            // on the next character shot.
            _lastCharToTalk = line.character;
        }
        else
        {
            Debug.LogError("Tried to play a line without a shot being set");
            // With no shot, completion is delayed by 0.1 seconds instead of never coming.
            AsyncHelper.StartCoroutine(new WaitForSeconds(.1f), onComplete, "game");
        }
    }

    public void EndConversation()
    {
        _shotManager.ClearShot();
    }

    public void ShowMainCharacter()
    {
        // Only character shots can bring in the main character, at medium distance.
        if (_shotManager.currentShot is RalraniaCharacterShot)
            (_shotManager.currentShot as RalraniaCharacterShot).AdvanceCharacter(_mainCharacterID, RalraniaCharacterShot.ShotDistance.Medium);
    }

    public DialogueChoiceInstance InitiateChoice(DialogueChoice choice)
    {
        // The instance is returned even when no shot exists to present it.
        DialogueChoiceInstance inst = new DialogueChoiceInstance(choice);
        if (_shotManager.currentShot != null)
        {
            _shotManager.currentShot.InitiateChoice(inst);
        }
        else
        {
            Debug.LogError("Tried to initiate a choice without a shot being set");
        }

        return inst;
    }

    // ========================================
    // Audio playback
    // ========================================
    public void PlaySFX(AudioClip clip, float volumeScale)
    {
        // A null clip is logged and ignored.
        if (clip == null)
        {
            Debug.LogError("Null clip passed to RalraniaGameInstance.PlayClip()");
            return;
        }

        AudioSource candidateSource = null;
        // The loop does not stop at the first match, so it picks the last idle source in pool
        // order. With sources 1 and 3 idle in a pool of four, source 3 plays.
        for (int i = 0; i < _globalAudioSourcePool.Count; ++i)
        {
            if (!_globalAudioSourcePool[i].isPlaying)
            {
                candidateSource = _globalAudioSourcePool[i];
            }
        }

        // When every source is busy, the pool grows by one and never shrinks.
        if (candidateSource == null)
        {
            candidateSource = CreateGlobalAudioSource();
            _globalAudioSourcePool.Add(candidateSource);
        }

        candidateSource.gameObject.SetActive(true);
        candidateSource.clip = clip;
        // The volume is assigned directly, so volumeScale is the final AudioSource volume in
        // Unity's 0 to 1 range.
        candidateSource.volume = volumeScale;
        candidateSource.name = clip.name; // makes "showing which audio is playing" debugging in the inspector easier
        candidateSource.loop = false;
        candidateSource.Play();
    }

    private AudioSource CreateGlobalAudioSource()
    {
        GameObject newSourceObject = new GameObject("Audio Source");
        // New sources are parented under the pool object and do not play on awake.
        newSourceObject.transform.SetParent(_globalAudioPoolParent);
        AudioSource newSource = newSourceObject.AddComponent<AudioSource>();
        newSource.playOnAwake = false;
        // When a game controller exists, the source is routed to the audio manager's effects mixer
        // group. Without one it keeps the default output.
        if (GameManager.main != null && GameManager.main.gameController != null)
        { 
            var controller = GameManager.main.gameController as RalraniaGameController;
            newSource.outputAudioMixerGroup = controller.audioManager.EffectsMixerGroup;
        }

        return newSource;
    }

    // ========================================
    // Logging
    // ========================================

    public void TriggerPuzzleStarted(string puzzleID)
    {
        // GameManager.main is dereferenced before the check, so it must exist. The event is logged
        // only when the controller and its event logger are present, with the puzzle ID as its
        // single parameter.
        var controller = (RalraniaGameController) GameManager.main.gameController;
        if (controller != null && controller.appEventLogger != null)
        {
            controller.appEventLogger.LogEvent("puzzle_started", new Dictionary<string, object>()
            {
                {"puzzle_id", puzzleID},
            });
        }
    }

    public void TriggerPuzzleEnded(string puzzleID)
    {
        // Mirrors TriggerPuzzleStarted under the "puzzle_ended" event name, with the same
        // preconditions.
        var controller = (RalraniaGameController) GameManager.main.gameController;
        if (controller != null && controller.appEventLogger != null)
        {
            controller.appEventLogger.LogEvent("puzzle_ended", new Dictionary<string, object>()
            {
                {"puzzle_id", puzzleID},
            });
        }
    }
}
