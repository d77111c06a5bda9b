/*
 * Exposes a library of static commands that visual scripts call, with attributes attaching editor
 * metadata such as a category, node width, hidden ports and parameter pickers. Commands that
 * return IEnumerator run as coroutines, so a script waits for them; void and value-returning
 * commands act at once. The Ralrania commands switch between three views: the journal scene,
 * single panel shots and the environment rig. Showing one view usually turns off the other views'
 * cameras, toggles the controller's scene-effects flag and clears or sets the environment hint.
 * Most commands reach shared state through RalraniaGameInstance.current, GameManager.main,
 * MonoSingleton instances and the two variable stores.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using InControl;
using VelveZo.Audio;
using VelveZo.Core;
using VelveZo.Core.Graphs;
using VelveZo.Core.UI;
using VelveZo.Progression;
using VelveZo.JalriRix;
using UnityEngine.Audio;
using VelveZo.CameraRig;
using VelveZo.NightDraft;
using VelveZo.Variables;
using VelveZo.Core.GameInstancing;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.UI;


[UnityEngine.Scripting.Preserve]
public static class StaticScriptCommands
{
    #region RALRANIA

    [ParameterClassType("shotID", "RalraniaShotSelectionParameter")]
    [CommandCategory("Ralrania")]
    [Depricated]
    public static IEnumerator TransitionToShot(RalraniaShotTransitionType transition = RalraniaShotTransitionType.Cut, string shotID = "")
    {
        // The fixed one-second wait separates the preload call from showing the shot, whatever the
        // preload actually needs.
        RalraniaGameInstance.current.PreloadShot(shotID);
        yield return new WaitForSeconds(1f);
        RalraniaGameInstance.current.ShowShot(shotID, transition);
    }

    [Depricated]
    [ParameterClassType("shotID", "RalraniaShotSelectionParameter")]
    [CommandCategory("Ralrania")]
    public static IEnumerator PreloadShot(string shotID = "")
    {
        // The preload is handed to AsyncHelper, so this command finishes only when that preload
        // coroutine ends.
        yield return
            AsyncHelper.StartCoroutine(
                RalraniaGameInstance.current.PreloadShot(shotID), delegate { }, "game");
    }

    [ParameterClassType("shotID", "RalraniaShotSelectionParameter")]
    [CommandCategory("Ralrania")]
    [Depricated]
    public static IEnumerator ShowShot(RalraniaShotTransitionType transition = RalraniaShotTransitionType.Cut, string shotID = "")
    {
        // The shot switch starts first, and the command then blocks until the game instance
        // reports that the transition has finished.
        RalraniaGameInstance.current.ShowShot(shotID, transition);
        yield return AsyncHelper.StartCoroutine(RalraniaGameInstance.current.WaitForShotTransition(), "game");
    }

    [ParameterClassType("shotID", "RalraniaShotSelectionParameter")]
    [CommandCategory("Ralrania")]
    [DirectorEssential("shot")]
    public static IEnumerator ShowJournalShot(Sprite drawing, bool useAnimation = true, bool titleVariant = false)
    {
        // The hint is cleared before the journal appears, which also empties savedEnvironmentHint
        // on the game instance.
        HideEnvironmentHint();
        // Waits for the journal scene to load and its mask to finish showing before the journal
        // shot and background are set.
        yield return
            AsyncHelper.StartCoroutine(EnsureJournalSceneIsLoaded(useAnimation), "game");
        RalraniaGameInstance.current.ShowJournalShot(titleVariant);
        RalraniaGameInstance.current.SetBackgroundSprite(drawing, false);

        // Scene effects are switched off while the journal is on screen; the panel, bust and
        // environment commands switch them back on.
        if (GameManager.main != null)
        {
            var gameController = GameManager.main.gameController as RalraniaGameController;
            gameController.audioManager.SceneEffectsEnabled = false;
        }

        yield return AsyncHelper.StartCoroutine(RalraniaGameInstance.current.WaitForShotTransition(), "game");

    }

    /// <summary>
    /// Loads the journal scene only if it is not loaded yet, then turns on the journal camera and
    /// reveals the view through its transition mask. Both branches run the same clean-up:
    /// OnJournalSceneShowComplete and disabling the environment rig camera, if a rig exists. The
    /// animated branch polls a captured flag once per frame until the mask's callback sets it. The
    /// immediate branch yields one frame, so callers always resume at least one frame later.
    /// </summary>
    public static IEnumerator EnsureJournalSceneIsLoaded(bool useAnimation)
    {
        if (!SceneManager.GetSceneByName("JournalScene").isLoaded)
        {
            // Yields whatever LoadJournalScene returns, so the coroutine resumes only when that
            // load finishes.
            yield return
                RalraniaGameInstance.current.LoadJournalScene();
        }

        MonoSingleton<JournalCamera>.Instance.IsCameraEnabled = true;

        if (useAnimation)
        {
            var isShowComplete = false;
            // Runs the clean-up inside the completion callback so the environment stays visible
            // until the mask fully covers it.
            MonoSingleton<JournalCamera>.Instance.TransitionMask.Show(delegate
            {
                isShowComplete = true;
                OnJournalSceneShowComplete();
                if (MonoSingleton<RalraniaEnvironmentRig>.Exists)
                {
                    MonoSingleton<RalraniaEnvironmentRig>.Instance.IsCameraEnabled = false;
                }
            });
            while (!isShowComplete)
                yield return null;
        }
        else
        {
            MonoSingleton<JournalCamera>.Instance.TransitionMask.ShowImmediate();
            OnJournalSceneShowComplete();
            if (MonoSingleton<RalraniaEnvironmentRig>.Exists)
            {
                MonoSingleton<RalraniaEnvironmentRig>.Instance.IsCameraEnabled = false;
            }
            yield return null;
        }

    }

    /// <summary>
    /// Turns off the environment view's tap handling and the panel camera object once the journal
    /// covers the screen. Unity's tag lookup returns only active objects, so a panel camera already
    /// deactivated here is not found again and the call does nothing to it.
    /// </summary>
    private static void OnJournalSceneShowComplete()
    {
        var env = GameObject.FindGameObjectWithTag("EnvironmentCamera");
        if (env != null)
        {
            // GetComponentInChildren without arguments skips inactive children, so a tap
            // controller already turned off is left as it is.
            var tapController = env.GetComponentInChildren<TapController>();
            if (tapController)
            {
                tapController.gameObject.SetActive(false);
            }
        }

        var pan = GameObject.FindGameObjectWithTag("PanelCamera");
        if (pan != null)
        {
            pan.SetActive(false);
        }
    }

    /// <summary>
    /// Shows one panel shot prefab through the panel camera and waits either for its animator state
    /// to play out or for the plain shot transition. A null prefab logs a warning and ends the
    /// command without changing any view.
    /// </summary>
    [CommandCategory("Ralrania")]
    [DirectorEssential("shot")]
    public static IEnumerator ShowUniquePanelPrefab(RalraniaShot shotPrefab = null,
        RalraniaShotAnimationType animationType = RalraniaShotAnimationType.Default,
        RalraniaShotTransitionType transition = RalraniaShotTransitionType.Cut,
        bool useAnimWaitTime = true
        )
    {

        if (shotPrefab == null)
        {
            Debug.LogWarning("Tried loading a null panel!");
            yield break;
        }

        // Creates the panel camera from the "PanelCamera" resource the first time; later calls
        // only re-enable the existing singleton.
        if (!MonoSingleton<RalraniaPanelCamera>.Exists)
        {
            var cameraPrefab = Resources.Load("PanelCamera") as GameObject;
            GameObject.Instantiate(cameraPrefab);
        }
        else
        {
            MonoSingleton<RalraniaPanelCamera>.Instance.IsCameraEnabled = true;
        }

        var shot = shotPrefab.GetComponent<RalraniaShot>();

        // The enum value's name doubles as the animator trigger name; Default sets no trigger and
        // leaves the prefab's entry state to play.
        var animState = animationType.ToString();
        RalraniaGameInstance.current.ShowShot(shot, transition);
        // Hiding the journal is started but not waited on, so its fade runs alongside the panel's
        // transition.
        AsyncHelper.StartCoroutine(UnloadJournalScene(), "game");

        // Reads the Animator from the shot the manager reports as current after ShowShot, not from
        // the prefab argument.
        var anim = RalraniaGameInstance.current.shotManager.currentShot.GetComponent<Animator>();

        if (animState != RalraniaShotAnimationType.Default.ToString())
        {
            anim.SetTrigger(animState);
        }

        if (useAnimWaitTime)
        {
            // Wait a minimum amount of time so that there is a full cut to the animated frames
            yield return new WaitForSeconds(0.1f);
            // The 0.1 s already waited is taken off the state length, so the total wait roughly
            // matches the clip: a 2.0 s state gives 0.1 s plus 1.9 s.
            var animTime = anim.GetCurrentAnimatorStateInfo(0).length - 0.1f;

            yield return AsyncHelper.StartCoroutine(RalraniaGameInstance.current.WaitForShotTransition(animTime), "game");
        }
        else
        {
            yield return
                AsyncHelper.StartCoroutine(RalraniaGameInstance.current.WaitForShotTransition(), "game");
        }

        // The environment camera is turned off only after the wait, so it stays visible through
        // the cut.
        if (MonoSingleton<RalraniaEnvironmentRig>.Exists)
        {
            MonoSingleton<RalraniaEnvironmentRig>.Instance.IsCameraEnabled = false;
        }

        HideEnvironmentHint();

        if (GameManager.main != null)
        {
            var gameController = GameManager.main.gameController as RalraniaGameController;
            gameController.audioManager.SceneEffectsEnabled = true;
        }
    }

    /// <summary>
    /// Shows the character bust shot under its fixed ID, then applies the bust background and fog
    /// values kept on the game instance. Any journal or panel view is turned off, and the command
    /// waits for the shot transition.
    /// </summary>
    [ParameterClassType("shotID", "RalraniaShotSelectionParameter")]
    [CommandCategory("Ralrania")]
    [DirectorEssential("shot")]
    public static IEnumerator ShowCharacterBustShot(RalraniaShotTransitionType transition = RalraniaShotTransitionType.Cut)
    {

        RalraniaGameInstance.current.PreloadShot("527758623");
        RalraniaGameInstance.current.ShowShot("527758623", transition);
        RalraniaGameInstance.current.SetBackgroundSprite(RalraniaGameInstance.current.bustBGImage, false);

        RalraniaGameInstance.current.SetFogState(RalraniaGameInstance.current.bustShowFog);

        // The journal is hidden only when its camera singleton exists, because UnloadJournalScene
        // reads JournalCamera.Instance whenever the journal scene is loaded.
        if (MonoSingleton<JournalCamera>.Exists)
        {
            AsyncHelper.StartCoroutine(UnloadJournalScene(), "game");
        }
        
        if (MonoSingleton<RalraniaPanelCamera>.Exists)
        {
            MonoSingleton<RalraniaPanelCamera>.Instance.IsCameraEnabled = false;
        }

        if (GameManager.main != null)
        {
            var gameController = GameManager.main.gameController as RalraniaGameController;
            gameController.audioManager.SceneEffectsEnabled = true;
        }

        yield return AsyncHelper.StartCoroutine(RalraniaGameInstance.current.WaitForShotTransition(), "game");

    }

    [ParameterClassType("shotID", "RalraniaShotSelectionParameter")]
    [CommandCategory("Ralrania")]
    [Depricated]
    public static IEnumerator ShowJournalChoice(Sprite drawing, bool useAnimation)
    {
        // Forwards to ShowJournalShot with titleVariant left at false, and waits for it to finish.
        yield return AsyncHelper.StartCoroutine(ShowJournalShot(drawing, useAnimation), "game");
    }

    [CommandCategory("Ralrania")]
    [Depricated]
    public static IEnumerator SetupJournalScene(bool useAnimation)
    {
        yield return null;
    }

    /// <summary>
    /// Fades the journal view out through its transition mask and turns off the journal camera in
    /// the mask's callback. The scene stays loaded, so a later EnsureJournalSceneIsLoaded skips the
    /// load and only shows the mask again. When the scene is not loaded, the command ends at once
    /// without yielding.
    /// </summary>
    [CommandCategory("Ralrania")]
    [ParameterClassType("scene", "SceneSelectionParameter")]
    [Depricated]
    public static IEnumerator UnloadJournalScene()
    {
        if (SceneManager.GetSceneByName("JournalScene").isLoaded)
        {
            var isUnloaded = false;
            MonoSingleton<JournalCamera>.Instance.TransitionMask.Hide(delegate
            {
                // we finished fading, now disable the camera
                MonoSingleton<JournalCamera>.Instance.IsCameraEnabled = false;
                isUnloaded = true;
            });
                
            // Polls once per frame until the hide callback sets the captured flag.
            while (!isUnloaded)
                yield return null;
        }
    }

    [Depricated]
    [CommandCategory("Ralrania")]
    public static void SetShotBackground(Sprite sprite)
    {
        RalraniaGameInstance.current.SetBackgroundSprite(sprite, false);
    }

    [CommandCategory("Ralrania")]
    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    public static void SetForegroundCharacter(string characterID)
    {
        RalraniaGameInstance.current.SetForegroundCharacter(characterID);
    }

    [CommandCategory("Ralrania")]
    [ParameterClassType("scene", "SceneSelectionParameter")]
    [Depricated]
    public static IEnumerator LoadBackgroundScene(string scene = "")
    {
        yield return null;
    }

    [CommandCategory("Ralrania")]
    [ParameterClassType("scene", "SceneSelectionParameter")]
    [Depricated]
    public static void UnloadBackgroundScene(string scene = "")
    {
    }

    #endregion
    #region RALRANIA JalriRix

    [Depricated]
    [CommandCategory("Ralrania")]
    [HideNextLastPorts]
    public static bool CheckFlag(GameVariableBank bank, string variable = "")
    {
        // Reads the flag by its name string, unlike GetFlag, which first resolves the variable
        // entry to its id.
        return GameInstance.current.variables.GetState(bank, variable);
    }

    [CommandCategory("Ralrania")]
    public static void RalraniaPlaySFX(AudioClip clip = null, float vol = 1f)
    {
        RalraniaGameInstance.current.PlaySFX(clip, vol);
    }

    [CommandCategory("Ralrania")]
    public static void EndChapter()
    {
        // Fire-and-forget: the command returns at once, and the chapter ends only when the 0.75 s
        // fade to black completes.
        AsyncHelper.StartCoroutine(
            ColorCard.FadeToBlack(0.75f), delegate
            {
                (GameManager.main.gameController as RalraniaGameController).EndChapter();
            }
            , string.Empty
        );
    }

    /// <summary>
    /// Ends the chapter at once without fading; the cast assumes the active controller is a
    /// RalraniaGameController.
    /// </summary>
    [CommandCategory("Ralrania")]
    public static void EndChapterNoFade()
    {
        (GameManager.main.gameController as RalraniaGameController).EndChapter();
    }

    /// <summary>
    /// Switches back to the environment view: the rig camera goes on, the journal starts fading
    /// out, the panel camera goes off and the conversation ends. An empty or null hint leaves any
    /// saved hint untouched, because ShowEnvironmentHint is skipped.
    /// </summary>
    [CommandCategory("Ralrania")]
    public static void ShowEnvironment(string hint)
    {
        // Uses Instance without checking Exists, so this command expects a RalraniaEnvironmentRig
        // in the scene.
        MonoSingleton<RalraniaEnvironmentRig>.Instance.IsCameraEnabled = true;
        AsyncHelper.StartCoroutine(UnloadJournalScene(), "game");

        if (MonoSingleton<RalraniaPanelCamera>.Exists)
        {
            MonoSingleton<RalraniaPanelCamera>.Instance.IsCameraEnabled = false;
        }

        RalraniaGameInstance.current.EndConversation();

        // HACK! Doing this so all the glints work to call attention back to this view
        var tapables = GameObject.FindObjectsOfType<Tapable>();
        foreach (var t in tapables)
        {
            t.RestartGlintTiming();
        }

        // Hides every environment action before the optional hint is shown.
        EnvironmentAction.HideAll();

        if (!string.IsNullOrEmpty(hint))
        {
            ShowEnvironmentHint(hint);
        }

        if (GameManager.main != null)
        {
            var gameController = GameManager.main.gameController as RalraniaGameController;
            gameController.audioManager.SceneEffectsEnabled = true;
        }


    }

    [CommandCategory("Ralrania")]
    public static void ShowEnvironmentHint(string hint)
    {
        // The hint is stored on the game instance even when no rig or hint message exists, so only
        // the on-screen display depends on the rig.
        var env = GameObject.FindObjectOfType<RalraniaEnvironmentRig>();

		if (RalraniaGameInstance.current != null) {
			RalraniaGameInstance.current.savedEnvironmentHint = hint;
		}

        if (env && env.HintMessage != null)
        {
            env.HintMessage.Show(hint);
        }
    }

    [CommandCategory("Ralrania")]
    public static void HideEnvironmentHint()
    {
        // Mirrors ShowEnvironmentHint: the saved hint is cleared on the game instance whether or
        // not a rig exists to hide it.
        var env = GameObject.FindObjectOfType<RalraniaEnvironmentRig>();

		if (RalraniaGameInstance.current != null) {
			RalraniaGameInstance.current.savedEnvironmentHint = string.Empty;
		}

        if (env && env.HintMessage != null)
        {
            env.HintMessage.Hide();
        }

    }

    [Depricated]
    [CommandCategory("Ralrania")]
    [ParameterClassType("character", "CharacterSelectionParameter")]
    [ParameterClassType("anim", "AnimatorStateParameter")]
    public static void PlayCharacterAnimation(string character, string anim = "")
    {
        // Acts only when the current shot is a RalraniaCharacterShot; any other shot, or no shot,
        // makes this a no-op.
        if (RalraniaGameInstance.current != null && RalraniaGameInstance.current.shotManager.currentShot != null)
        {
            if (RalraniaGameInstance.current.shotManager.currentShot is RalraniaCharacterShot)
            {
                (RalraniaGameInstance.current.shotManager.currentShot as RalraniaCharacterShot).PlayCharacterAnimation(anim);
            }
        }
    }

    [CommandCategory("Ralrania")]
    [ParameterClassType("trigger", "StandardRalraniaAnimationParameter")]
    public static void PlayStandardAnimation(string trigger = "")
    {
        AsyncHelper.StartCoroutine(_PlayStandardAnimation(trigger), "game");
    }

    /// <summary>
    /// Delays by two frames, so the trigger goes to whatever shot is current at that point rather
    /// than the one current when the command was called. Shots that are not RalraniaCharacterShot
    /// are skipped without a message.
    /// </summary>
    private static IEnumerator _PlayStandardAnimation(string trigger)
    {
        yield return null;

        yield return null;

        if (RalraniaGameInstance.current != null && RalraniaGameInstance.current.shotManager.currentShot != null)
        {
            if (RalraniaGameInstance.current.shotManager.currentShot is RalraniaCharacterShot)
            {
                (RalraniaGameInstance.current.shotManager.currentShot as RalraniaCharacterShot).TriggerCharacterAnimation(trigger);
            }
        }
    }

    [Depricated]
    [CommandCategory("Ralrania")]
    [ParameterClassType("character", "CharacterSelectionParameter")]
    [ParameterClassType("layer", "AnimatorLayerParameter")]
    [ParameterClassType("anim", "AnimatorStateParameter")]
    public static void PlayCharacterAnimationOnLayer(string character, int layer, string anim = "")
    {
        if (RalraniaGameInstance.current != null && RalraniaGameInstance.current.shotManager.currentShot != null)
        {
            if (RalraniaGameInstance.current.shotManager.currentShot is RalraniaCharacterShot)
            {
                (RalraniaGameInstance.current.shotManager.currentShot as RalraniaCharacterShot).PlayCharacterAnimation(layer, anim);
            }
        }
    }

    /// <summary>
    /// Applies a RalraniaShotProperties asset to the bust view: optional background, fog, global
    /// shader lighting and bust overrides. A null asset logs an error and changes nothing.
    /// </summary>
    [CommandCategory("Ralrania")]
    [DirectorEssential("shotproperties")]
    public static void SetupShot(RalraniaShotProperties properties)
    {
        if (properties == null)
        {
            Debug.LogError("Properties passed to SetupShot was null!");
            return;
        }

        // A null background keeps the current one; the other values are always applied.
        if (properties.background != null)
        {
            RalraniaGameInstance.current.SetBustBackground(properties.background, true);
        }

        RalraniaGameInstance.current.SetBustFog(properties.showFog);

        // Global shader values affect every material that reads these property names, not only the
        // current shot.
        Shader.SetGlobalColor("_RalraniaBustTopColor", properties.topLighting);
        Shader.SetGlobalColor("_RalraniaBustBottomColor", properties.bottomLighting);
        Shader.SetGlobalFloat("_RalraniaBustDarken", properties.darkenAmount);

        RalraniaGameInstance.current.SetBustOverrides(properties.bustOverrides);

    }

    [Depricated]
    [CommandCategory("Ralrania")]
    public static void SetLighting(Color bottomColor, Color topColor)
    {
        // Sets only the two lighting colours; the darken amount keeps whatever value SetupShot
        // last gave it.
        Shader.SetGlobalColor("_RalraniaBustTopColor", topColor);
        Shader.SetGlobalColor("_RalraniaBustBottomColor", bottomColor);
    }

    [CommandCategory("Analytics")]
    public static void BeginPuzzle(string puzzleID)
    {
        RalraniaGameInstance.current.TriggerPuzzleStarted(puzzleID);
    }

    [CommandCategory("Analytics")]
    public static void EndPuzzle(string puzzleID)
    {
        RalraniaGameInstance.current.TriggerPuzzleEnded(puzzleID);
    }

    [Depricated]
    [CommandCategory("Ralrania")]
    public static void EnableTapable(Tapable interact, bool on)
    {
        if (on)
        {
            interact.ActivateTapable();
        }
        else
        {
            interact.DeactivateTapable();
        }

    }

    [CommandCategory("Ralrania")]
    public static IEnumerator PanEnvironmentCameraTo(float xPos)
    {
        // Uses the first CameraPanning found; without one the command finishes at once and no pan
        // happens.
        var pan = GameObject.FindObjectOfType<CameraPanning>();
        if (pan)
        {
            // Yields the panning coroutine, so the command waits until the pan to xPos finishes.
            yield return pan.PanToXPosition(xPos);
        }
    }

    [CommandCategory("Ralrania")]
    public static void EnablePanning(bool panningEnabled = true)
    {
        var pan = GameObject.FindObjectOfType<CameraPanning>();
        if (pan)
        {
            pan.IsPanningEnabled = panningEnabled;
        }

    }

    [CommandCategory("Ralrania")]
    public static void UnlockRalraniaAchievement(string id)
    {
        // Records the achievement first, then shows a notification canvas loaded from Resources
        // whose message text is the raw id.
        RalraniaGameInstance.current.achievementsManager.SetAchievement(id);

        var achievementCanvas = GameObject.Instantiate(Resources.Load("Achievement UI Canvas")) as GameObject;
        if (achievementCanvas)
        {
            var achievementMessage = achievementCanvas.GetComponentInChildren<RalraniaAchievementMessage>();
            achievementMessage.SetText(id);
        }

    }

    /// <summary>
    /// Moves the mixer to a snapshot and swaps any of four music layers, using one time for both
    /// the snapshot transition and the layer changes. Each null clip leaves that layer as it is, so
    /// for example passing only drums replaces the drum layer alone.
    /// </summary>
    [CommandCategory("Ralrania")]
    [DirectorEssential("music")]
    public static void SetDynamicMusic(float snapCrossFadeTime, AudioMixerSnapshot snapshot, AudioClip drums = null, AudioClip strings = null, AudioClip drone = null, AudioClip brass = null)
    {
        if (snapshot != null)
        {
            snapshot.TransitionTo(snapCrossFadeTime);
        }

        if (drums != null)
        {
            MusicManager.main.SyncedPlayDrums(drums, snapCrossFadeTime);
        }
        if (strings != null)
        {
            MusicManager.main.SyncedPlayStrings(strings, snapCrossFadeTime);
        }
        if (drone != null)
        {
            MusicManager.main.SyncedPlayDrone(drone, snapCrossFadeTime);
        }
        if (brass != null)
        {
            MusicManager.main.SyncedPlayBrass(brass, snapCrossFadeTime);
        }
    }        

    /// <summary>
    /// Shows the chapter title card as a panel shot, following the same camera, journal, wait and
    /// clean-up steps as ShowUniquePanelPrefab. Without a current chapter the card keeps whatever
    /// text its fields already hold.
    /// </summary>
    [CommandCategory("Ralrania")]
    public static IEnumerator ShowTitleCard()
    {
        var titleShot = RalraniaGameInstance.current.shotManager.GetTitleCard();
        var title = titleShot.GetComponent<TitleCard>();

        if (RalraniaGameInstance.current.currentChapter != null)
            title.SetTextFields(RalraniaGameInstance.current.currentChapter.FullChapterReference,
            RalraniaGameInstance.current.currentChapter.Title);

        if (!MonoSingleton<RalraniaPanelCamera>.Exists)
        {
            var cameraPrefab = Resources.Load("PanelCamera") as GameObject;
            GameObject.Instantiate(cameraPrefab);
        }
        else
        {
            MonoSingleton<RalraniaPanelCamera>.Instance.IsCameraEnabled = true;
        }

        // The animation type is fixed to Default, so the title card plays its Animator's entry
        // state.
        var animState = RalraniaShotAnimationType.Default.ToString();
        RalraniaGameInstance.current.ShowShot(titleShot, RalraniaShotTransitionType.Cut);
        AsyncHelper.StartCoroutine(UnloadJournalScene(), "game");

        var anim = RalraniaGameInstance.current.shotManager.currentShot.GetComponent<Animator>();

        if (animState != RalraniaShotAnimationType.Default.ToString())
        {
            anim.SetTrigger(animState);
        }

        // Wait a minimum amount of time so that there is a full cut to the animated frames
        yield return new WaitForSeconds(0.1f);
        // As in ShowUniquePanelPrefab, the 0.1 s cut delay is taken off the state length, so the
        // total wait roughly matches the title clip.
        var animTime = anim.GetCurrentAnimatorStateInfo(0).length - 0.1f;

        yield return AsyncHelper.StartCoroutine(RalraniaGameInstance.current.WaitForShotTransition(animTime), "game");

        if (MonoSingleton<RalraniaEnvironmentRig>.Exists)
        {
            MonoSingleton<RalraniaEnvironmentRig>.Instance.IsCameraEnabled = false;
        }

        HideEnvironmentHint();

        if (GameManager.main != null)
        {
            var gameController = GameManager.main.gameController as RalraniaGameController;
            gameController.audioManager.SceneEffectsEnabled = true;
        }

    }

    [CommandCategory("Ralrania")]
    public static void TriggerExitPoint(string exitPoint)
    {
        // Looks up the first ProgressBehaviour in the scene and forwards the exit point name to
        // it.
        var progress = GameObject.FindObjectOfType<ProgressBehaviour>();
        progress.TriggerExitPoint(exitPoint);
    }

    /// <summary>
    /// Saves around the toggle so that progress is kept at both edges. When on is false and
    /// autosave was enabled, a save runs before disabling, and a repeated false call does not save
    /// again. When on is true, a save runs after re-enabling. With no main instance, false does
    /// nothing and true still saves.
    /// </summary>
    [CommandCategory("Ralrania")]
    public static void SetAutoSaveEnabled(bool on)
    {
        var mainInstance = (GameManager.main.gameController as RalraniaGameController).mainRalraniaInstance;
        if (on == false && mainInstance != null && mainInstance.disableAutoSave == false)
        {
            SaveGame();
        }
        if (mainInstance != null)
        {
            mainInstance.disableAutoSave = !on;
        }

        if (on == true)
        {
            SaveGame();
        }
    }

    /// <summary>
    /// The save runs through the controller, and the callback only logs whether it succeeded;
    /// callers get no result.
    /// </summary>
    [CommandCategory("Ralrania")]
    public static void SaveGame()
    {
        (GameManager.main.gameController as RalraniaGameController).Save(delegate(bool success)
        {
            Debug.Log("Manual save: Save success: " + success);
        });
    }

    [CommandCategory("Ralrania")]
    public static void BlockEnvironmentInput(bool isBlocking)
    {
        // Sets the blocking flag on the EnvironmentInputBlocker singleton; the command does not
        // undo it, so a later call with false is needed.
        var blocker = EnvironmentInputBlocker.Instance;
        blocker.BlockInput = isBlocking;
    }

    #endregion

    #region GENERIC UNITY JALRIRIX

    private static Animator GetAnimatorFromCharacterID(string characterID)
    {
        return null;
    }

    /// <summary>
    /// Cross-fades a character's animator to a named state on a named layer, then optionally holds
    /// the script for waitTime seconds.
    /// </summary>
    [NodeWidth(240)]
    [ParamDisplayName("characterID", "Character")]
    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParameterClassType("layer", "AnimatorLayerParameter")]
    [ParameterClassType("animState", "AnimatorStateParameter")]
    [CommandCategory("Animation")]
    public static IEnumerator AnimateCharacter(
        string characterID,
        string layer,
        string animState,
        float fadeTime = 0.5f,
        float waitTime = 0.0f
        )
    {
        var animator = GetAnimatorFromCharacterID(characterID);
        if (animator == null)
        {
            Debug.LogError("AnimateCharacter: Could not find character with ID: "+characterID);
            yield break;
        }

        // An unknown layer name returns -1, so the code warns and falls back to the base layer 0
        // instead of failing.
        var layerIndex = animator.GetLayerIndex(layer);
        if (layerIndex < 0)
        {
            Debug.LogWarning("WARNING: Animation layer '" + layer + "' was not found on '" + animator.gameObject.name);
            layerIndex = 0;
        }

        // Animator.CrossFade takes a normalized transition duration, so fadeTime is a fraction of
        // state length rather than seconds.
        animator.CrossFade(animState, fadeTime, layerIndex);

        // A waitTime of zero or less lets the command finish in the same frame.
        if (waitTime > 0.0f)
            yield return new WaitForSeconds(waitTime);
    }

    [NodeWidth(240)]
    [CommandCategory("Animation")]
    [ParamDisplayName("characterID", "Character")]
    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParameterClassType("trigger", "AnimatorTriggerParameter")]
    public static void TriggerCharacter(string characterID, string trigger, int animIndex = 0)
    {
        var animator = GetAnimatorFromCharacterID(characterID);
        if (animator == null)
        {
            return;
        }

        // AnimIndex is set before the trigger so that transitions fired by the trigger can read
        // the chosen index.
        animator.SetInteger("AnimIndex", animIndex);
        animator.SetTrigger(trigger);
        // Clears the trigger after five seconds so a trigger no transition consumed does not fire
        // unexpectedly later.
        AsyncHelper.StartCoroutine(DisableTriggerInTime(animator, trigger, 5f));
    }

    [NodeWidth(240)]
    [CommandCategory("Animation")]
    [ParamDisplayName("characterID", "Character")]
    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    public static void SetAnimatorBool(string characterID, string boolName, bool on)
    {
        var animator = GetAnimatorFromCharacterID(characterID);
        if (animator == null)
        {
            return;
        }

        animator.SetBool(boolName, on);
    }

    /// <summary>
    /// Waits, then resets the trigger; the null check covers an animator destroyed during the wait.
    /// </summary>
    private static IEnumerator DisableTriggerInTime(Animator animator, string trigger, float time)
    {
        yield return new WaitForSeconds(time);

        if (animator != null)
        {
            animator.ResetTrigger(trigger);
        }
    }

    [CommandCategory("Animation")]
    [ParamDisplayName("characterID", "Character")]
    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    public static IEnumerator MatchAnimation(
        string characterID,
        Transform target,
        AvatarTarget bodyPart = AvatarTarget.Root,
        float start = 0.25f,
        float end = 0.75f,
        float posMask = 1f,
        float rotMask = 0f
        )
    {
        // Matches a body part to a target transform during a normalized window of the current
        // state, with defaults of 0.25 to 0.75.
        var animator = GetAnimatorFromCharacterID(characterID);

        if (animator == null)
            yield break;

        // Need to wait for a frame and let the match target receive it's event
        // THIS ASSUMES A CROSSFADE IS TRIGGERED BEFORE USE
        yield return null;

        // wait while an animation is blending from a different one
        while (animator.IsInTransition(0))
            yield return null;

        // posMask weights x, y and z equally, and rotMask weights rotation; with the defaults 1
        // and 0 only position is matched.
        animator.MatchTarget(
                target.position,
                target.rotation,
                bodyPart,
                new MatchTargetWeightMask(new Vector3(posMask, posMask, posMask), rotMask),
                start,
                end
                );
    }

    /// <summary>
    /// Cross-fades a given animator to a state, falling back to layer 0 when the layer name is
    /// unknown; a null animator makes this a no-op. fadeTime is a normalized duration, as in
    /// AnimateCharacter.
    /// </summary>
    [CommandCategory("Animation")]
    [ParameterClassType("animation", "AnimatorStateParameter")]
    [ParameterClassType("layer", "AnimatorLayerParameter")]
    public static void CrossFadeToAnimation(Animator animator, string layer, string animation, float fadeTime = 0.2f)
    {
        if (animator == null)
        {
            return;
        }
        var layerIndex = animator.GetLayerIndex(layer);
        if (layerIndex < 0)
        {
            layerIndex = 0;
        }

        animator.CrossFade(animation, fadeTime, layerIndex);
    }

    [CommandCategory("Animation")]
    public static void SetTrigger(Animator animator, string trigger, int animIndex = 0)
    {
        if (animator == null)
        {
            return;
        }

        animator.SetTrigger(trigger);
    }

    [CommandCategory("Animation")]
    [ParamDisplayName("characterID", "Character")]
    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    public static void SetMatchLocation(string characterID, Transform target)
    {
    }

    /// <summary>
    /// Sets looping and starts playback; a startTime above zero then seeks into the clip, and zero
    /// or less plays from the beginning.
    /// </summary>
    [CommandCategory("Audio")]
    public static void PlaySource(AudioSource source, float startTime=0f, bool loop = true)
    {
        source.loop = loop;
        source.Play();

        if (startTime > 0f)
            source.time = startTime;
    }

    /// <summary>
    /// Assigns the clip before Play so the new clip is the one that starts, then seeks as
    /// PlaySource does.
    /// </summary>
    [CommandCategory("Audio")]
    public static void PlayClipOnSource(AudioSource source, AudioClip clip, float startTime = 0f, bool loop = true)
    {
        source.loop = loop;
        source.clip = clip;

        source.Play();

        if (startTime > 0f)
            source.time = startTime;
    }

    /// <summary>
    /// Plays a clip once, non-spatially, through the given mixer group on a temporary GameObject.
    /// The object is destroyed 0.5 s after the clip's length has elapsed. WaitForSeconds uses
    /// scaled time, so a time scale of zero delays that clean-up.
    /// </summary>
    [CommandCategory("Audio")]
    public static IEnumerator PlaySoundOnce(AudioClip clip, AudioMixerGroup mixerGroup, float volume = 1)
    {
        GameObject go = new GameObject("Sound");
        go.AddComponent<AudioSource>();
        go.GetComponent<AudioSource>().spatialBlend = 0f;
        go.GetComponent<AudioSource>().volume = volume;
        go.GetComponent<AudioSource>().outputAudioMixerGroup = mixerGroup;

        go.GetComponent<AudioSource>().PlayOneShot(clip);

        yield return new WaitForSeconds(clip.length + 0.5f);

        GameObject.Destroy(go);
    }

    [CommandCategory("Audio")]
    public static void StopSource(AudioSource source)
    {
        source.Stop();
    }

    /// <summary>
    /// Fades a source to a target volume and starts it first if it is silent. A negative volume
    /// means "keep the current level": the target is read before the volume is lowered. For
    /// example, a stopped source at 0.6 with volume -1 restarts at 0.0001 and fades up to 0.6.
    /// </summary>
    [CommandCategory("Audio")]
    public static void FadeSource(AudioSource source, float volume = -1, float time = 1)
    {
        if (source == null)
            return;

        if (volume < 0f)
            volume = source.volume;

        if (!source.isPlaying)
        {
            // Starting from a near-zero volume instead of the full level lets the fade rise from
            // silence with no audible jump.
            source.volume = 0.0001f;
            source.Play();
        }

        source.Fade(volume, time);
    }

    /// <summary>
    /// Fades sourceDown to zero while fading sourceUp to the target over the same time; either
    /// source being null makes the call do nothing. A negative volume targets sourceUp's current
    /// volume, read before it is lowered for a silent start.
    /// </summary>
    [CommandCategory("Audio")]
    public static void CrossFadeSource(AudioSource sourceDown, AudioSource sourceUp, float volume = -1, float time = 1)
    {
        if (sourceUp == null || sourceDown == null)
            return;

        if (volume < 0f)
            volume = sourceUp.volume;

        if (!sourceUp.isPlaying)
        {
            sourceUp.volume = 0.0001f;
            sourceUp.Play();
        }

        sourceDown.Fade(0f, time);
        sourceUp.Fade(volume, time);
    }

    [CommandCategory("Audio")]
    public static void FadePitch(AudioSource source, float pitch = -1, float time = 1)
    {
        source.FadePitch(pitch, time);
    }

    [CommandCategory("Audio")]
    public static void SetSourceVolume(AudioSource source, float volume = 1)
    {
        source.volume = volume;
    }

    [CommandCategory("Audio")]
    public static void FadeLevels(AudioMixerSnapshot snapshot, float fadeTime)
    {
        snapshot.TransitionTo(fadeTime);
    }

    /// <summary>
    /// Moves a camera rig to its view, either smoothly or as a hard cut. A hard cut with a position
    /// puts the orthographic size into the z component: cutOrtho 5 gives (x, y, 5), and cutOrtho 0
    /// or less keeps the rig's current orthSize. A hard cut without a position transitions and then
    /// snaps at once.
    /// </summary>
    [CommandCategory("Camera")]
    public static void CutToCam(CameraRig cam, bool hardCut, Transform cutPos, float cutOrtho)
    {
        if (cam == null)
            return;

        if (hardCut)
        {
            if (cutPos != null)
            {
                var pos = cutPos.position;
                if (cutOrtho > 0)
                {
                    pos.z = cutOrtho;
                }
                else
                {
                    pos.z = cam.orthSize;
                }
                cam.CutToAt(pos);
            }
            else
            {
                cam.TransitionTo();
                cam.UpdatePositionImmediate();
            }

        }
        else
        {
            cam.TransitionTo();
        }
    }

    [CommandCategory("Camera")]
    public static void LockCamera(bool doLock)
    {
        CameraRig.LockCamera(doLock);
    }

    /// <summary>
    /// Switches letterbox mode with the steps in mirrored order. Turning it on transitions the
    /// camera, then locks it and shows the bars; turning it off unlocks first and then transitions.
    /// A null cam skips only the transition.
    /// </summary>
    [CommandCategory("Camera")]
    public static void LetterboxMode(bool on, CameraRig cam)
    {
        if (on)
        {
            if (cam != null)
            {
                CutToCam(cam, false, null, 0f);
            }
            LockCamera(true);
            EngageLetterbox(true);
        }
        else
        {
            LockCamera(false);
            if (cam != null)
            {
                CutToCam(cam, false, null, 0f);
            }
            EngageLetterbox(false);
        }
    }
    
    [CommandCategory("Debug")]
    public static string IntToString(int val)
    {
        return val.ToString();
    }

    [CommandCategory("Debug")]
    public static string FloatToString(float val)
    {
        return val.ToString();
    }

    [CommandCategory("Debug")]
    public static string BoolToString(bool val)
    {
        return val.ToString();
    }

    [CommandCategory("Debug")]
    public static void DebugLog(string Message)
    {
        Debug.Log(Message);
    }

    [CommandCategory("Debug")]
    public static void DebugWarning(string Message)
    {
        Debug.LogWarning(Message);
    }

    [CommandCategory("Debug")]
    public static void DebugError(string Message)
    {
        Debug.LogError(Message);
    }

    /// <summary>
    /// Yields the dialogue package load, so later lines can find their data already loaded; async
    /// is passed straight through.
    /// </summary>
    [NodeWidth(300)]
    [CommandCategory("Dialogue")]
    [ParameterClassType("packageName", "PackageSelectionParameter")]
    public static IEnumerator LoadDlgPack(string packageName, bool async = true)
    {
        yield return Dialogue.LoadPackage(packageName, async);
    }

    [NodeWidth(300)]
    [CommandCategory("Dialogue")]
    [ParameterClassType("packageName", "PackageSelectionParameter")]
    public static IEnumerator UnloadDlgPack(string packageName, bool async = true)
    {
        yield return Dialogue.UnloadPackage(packageName, async);
    }
    
    /// <summary>
    /// Plays dialogue lines in order, waiting for each speaker to finish, and resumes from the
    /// "lineAt" index kept in the thread metadata. For example, three keys with lineAt 1 play keys
    /// 1 and 2. Each index is stored before its line starts, and parallel thread i is triggered at
    /// the same time. Cancellation is checked only after a line has finished playing.
    /// </summary>
    [NodePainterType("PlayLinesCommandPainter")]
    [ParameterClassType("package", "PackageSelectionParameter")]
    [ParameterClassType("lineKeys", "DialogueLinesListParameter")]
    [HideParamPort("package")]
    [HideParamPort("lineKeys")]
    [CommandCategory("Dialogue")]
    [NodeWidth(300)]
    [VariableChoiceNode("lineKeys", 74f, 78f)]
    public static IEnumerator PlayLines(string package, List<string> lineKeys, ScriptThreadMetaData data)
    {
        int lineAt = data.GetMetaData<int>("lineAt");

        for (int i=lineAt; i<lineKeys.Count; ++i)
        {
            data.SetMetaData("lineAt", i);
            data.TriggerParallelThread(i);

            yield return null;
            // Gives an extra half second when a thought bubble has just appeared, before the next
            // line starts.
            if (ThoughtBubble.wasSpawnedRecently)
            {
                yield return new WaitForSeconds(0.5f);
            }
            var key = lineKeys[i];
            var line = Dialogue.GetLine(package, key);
            // A missing line is logged and skipped; the continue also skips that iteration's
            // cancellation check.
            if (line == null)
            {
                Debug.LogError(
                    $"Dialog Line '{key}' of package '{package}' could not be found. From script {data.threadRef.scriptRef.name}");
                continue;
            }
            // Unloaded lines are loaded on the spot in English with the second argument true, and
            // an error is logged.
            if (!line.isLoaded)
            {
                Debug.LogError(
                    $"WARNING: Dialog Line '{key}' of package '{package}' was loaded on the spot! consider pre-loading.");
                line.Load(SystemLanguage.English, true);
            }
            
            var speaker = SpeakerFinder.main.FindSpeaker(line.character);

            // The speaker's StopDialog is attached to hard cancellation only while its line plays,
            // and removed after it ends, so a later cancel does not stop a speaker this command no
            // longer drives.
            data.onHardCancelled += speaker.StopDialog;
            speaker.PlayDialog(line, 0);

            while (speaker.isPlaying)
            {
                yield return null;
            }

            data.onHardCancelled -= speaker.StopDialog;
            // The two 0.1 s waits leave a 0.2 s gap between lines before cancellation is checked.
            yield return new WaitForSeconds(0.1f);

            yield return new WaitForSeconds(0.1f);
            if (data.isCancelled)
            {
                break;
            }
        }

        yield break;
    }

    [CommandCategory("General")]
    [NodeWidth(100)]
    [AlwaysActive]
    public static IEnumerator Wait(float time=1f)
    {
        yield return new WaitForSeconds(time);
    }

    [CommandCategory("Scripts")]
    public static void InterruptScript(JalriRix script, bool soft = true)
    {
        script.Pause(soft);
    }

    [CommandCategory("Scripts")]
    public static void ResumeScript(JalriRix script)
    {
        script.Resume();
    }

    [CommandCategory("Scripts")]
    public static void StopScript(JalriRix script, bool soft = true)
    {
        script.Stop(soft);
    }

    [CommandCategory("Scripts")]
    public static void RunScript(JalriRix script)
    {
        script.Run();
    }

    [CommandCategory("Scripts")]
    public static void RunScriptPlayer(JalriRixPlayer player)
    {
        player.Run();
    }

    [CommandCategory("Scripts")]
    public static void StopScriptPlayer(JalriRixPlayer player, bool soft = true)
    {
        player.Stop(soft);
    }

    [CommandCategory("Scripts")]
    public static void RunDraftPlayer(RalraniaNightDraftPlayerBehaviour player)
    {
        player.Run();
    }

    /// <summary>
    /// Starts the script and polls isBusy once per frame; a script that is no longer busy after Run
    /// returns makes this finish in the same frame.
    /// </summary>
    [CommandCategory("Scripts")]
    public static IEnumerator RunScriptAndWait(JalriRix script)
    {
        script.Run();

        while (script.isBusy)
            yield return null;
    }

    [CommandCategory("Scripts")]
    public static bool IsScriptRunning(JalriRix script)
    {
        return script.isBusy;
    }

    /// <summary>
    /// Returns in the same frame if the script is not busy; it does not start the script.
    /// </summary>
    [CommandCategory("Scripts")]
    public static IEnumerator WaitForScript(JalriRix script)
    {
        while (script.isBusy)
            yield return null;
    }

    [CommandCategory("Scripts")]
    public static IEnumerator InterruptAndWait(JalriRix script)
    {
        // Pauses softly, then waits until the script reports it is no longer busy.
        script.Pause(true);

        while (script.isBusy)
            yield return null;
    }

    /// <summary>
    /// Straight-line distance between the two world positions.
    /// </summary>
    [CommandCategory("Math")]
    public static float DistanceBetween(Transform a, Transform b)
    {
        return (a.position - b.position).magnitude;
    }

    [CommandCategory("General")]
    [DirectorEssential("colorcard")]
    public static IEnumerator FadeToBlack(float time = 1f)
    {
        yield return ColorCard.FadeToBlack(time);
    }

    [CommandCategory("General")]
    [DirectorEssential("colorcard")]
    public static IEnumerator FadeToPicture(float time = 1f)
    {
        yield return ColorCard.FadeToPicture(time, 0f);
    }

    /// <summary>
    /// Changes the global time scale. WaitForSeconds and Time.deltaTime in these commands slow or
    /// stop with it, while FadeVibration uses unscaled time and keeps running.
    /// </summary>
    [CommandCategory("General")]
    public static void SetTimeScale(float timeScale)
    {
        Time.timeScale = timeScale;
    }

    /// <summary>
    /// Clamps every input to 0..1 and drives each motor with the stronger of its main and trigger
    /// weights. For example, amount 0.8 with left 1 and lt 0 gives a left motor of 0.8; right 0.5
    /// with rt 0.25 gives 0.4. With no active device nothing happens.
    /// </summary>
    [CommandCategory("General")]
    public static void ControllerVibrate(float amount, float leftWeight = 1f, float rightWeight = 1f, float ltWeight=0f, float rtWeight=0f)
    {
        amount = Mathf.Clamp01(amount);
        leftWeight = Mathf.Clamp01(leftWeight);
        rightWeight = Mathf.Clamp01(rightWeight);
        ltWeight = Mathf.Clamp01(ltWeight);
        rtWeight = Mathf.Clamp01(rtWeight);

        if (InputManager.ActiveDevice != null)
        {
            InputManager.ActiveDevice.Vibrate(amount* Mathf.Max(leftWeight, ltWeight), amount* Mathf.Max(rightWeight,rtWeight));
        }
    }

    [CommandCategory("General")]
    public static void StopVibration()
    {
        // Passes zero amount, so both motors get 0 whatever the weights are.
        ControllerVibrate(0f);
    }

    /// <summary>
    /// Starts a background vibration ramp and returns at once; the script does not wait for the
    /// pulse to end.
    /// </summary>
    [CommandCategory("General")]
    public static void ControllerPulse(
        float duration
        , float amount
        , float endAmount = 0f
        , float leftWeight = 1f
        , float rightWeight = 1f
        , float ltWeight = 0f
        , float rtWeight = 0f)
    {
        AsyncHelper.StartCoroutine(FadeVibration(amount, endAmount, leftWeight, rightWeight, ltWeight, rtWeight, duration));
    }

    /// <summary>
    /// Lerps the vibration strength from "from" to "to" over "seconds" of unscaled time, so it also
    /// runs while the game is paused with a time scale of 0. For example, 1 to 0 over 2 s gives
    /// 0.75 at 0.5 s. A duration of zero or less skips the loop and stops vibration at once.
    /// </summary>
    private static IEnumerator FadeVibration(
        float from
        , float to
        , float left
        , float right
        , float lt
        , float rt
        , float seconds)
    {
        float t = 0;
        while (t < seconds)
        {
            t += Time.unscaledDeltaTime;
            // The last frame can push t/seconds past 1; Lerp clamps it, so the final amount is
            // exactly "to" before the stop.
            var amt = Mathf.Lerp(from, to, (t/seconds));
            ControllerVibrate(amt, left, right, lt, rt);
            yield return null;
        }

        StopVibration();
    }

    [CommandCategory("General")]
    public static void EngageLetterbox(bool enable=true)
    {
        Letterbox.main.Enable(enable);
    }

    /// <summary>
    /// Copies the locator's world position, and its rotation only when asked; scale is never
    /// copied.
    /// </summary>
    [CommandCategory("General")]
    public static void SetObjectPosition(Transform obj, Transform locator, bool rotation)
    {
        obj.transform.position = locator.position;
        if (rotation)
        {
            obj.transform.rotation = locator.rotation;
        }
    }

    [CommandCategory("Social")]
    public static void SetAchievement(string key)
    {
        // Authenticates on each call and reports the achievement only after authentication
        // succeeds; a progress of 100 marks it complete. The result is only logged.
        Social.Active.Authenticate(Social.localUser, delegate(bool auth) 
        {
            if (auth)
            {
                Social.Active.ReportProgress(key, 100, (bool success) =>
                {
                    Debug.Log("Achievment '"+key+"' success? " + success);
                });
            }
        });
    }

    /// <summary>
    /// The four literal commands return their argument unchanged, so a graph can supply a constant
    /// value to another node.
    /// </summary>
    [AlwaysActive]
    [HideNextLastPorts]
    [HideParamPort("value")]
    [NodeWidth(160)]
    [CommandCategory("Literal Values")]
    public static int Integer(int value)
    {
        return value;
    }

    [AlwaysActive]
    [HideNextLastPorts]
    [HideParamPort("value")]
    [NodeWidth(160)]
    [CommandCategory("Literal Values")]
    public static float Float(float value)
    {
        return value;
    }

    [AlwaysActive]
    [HideNextLastPorts]
    [HideParamPort("value")]
    [NodeWidth(160)]
    [CommandCategory("Literal Values")]
    public static string String(string value)
    {
        return value;
    }

    [AlwaysActive]
    [HideNextLastPorts]
    [HideParamPort("value")]
    [NodeWidth(160)]
    [CommandCategory("Literal Values")]
    public static bool Flag(bool value)
    {
        return value;
    }

    [CommandCategory("Objects")]
    public static void EnableCollider(Collider collider, bool on)
    {
        collider.enabled = on;
    }

    [CommandCategory("Objects")]
    public static void FadeObject(SpriteRenderer sprite, float alpha, float time)
    {
        sprite.Fade(alpha, time);
    }

    [CommandCategory("Objects")]
    public static void FadeUIObject(Graphic graphic, float alpha, float duration = 0.5f)
    {
        // CrossFadeAlpha changes the CanvasRenderer alpha, not Graphic.color, and with
        // ignoreTimeScale false the fade follows the game's time scale.
        graphic.CrossFadeAlpha(alpha, duration, false);
    }

    [CommandCategory("Objects")]
    public static void ActivateObject(GameObject obj, bool active = true)
    {
        // A null object is reported as an error instead of throwing, and the command ends there.
        if (obj == null)
        {
            Debug.LogError("Object in ActivateObject was null!");
            return;
        }

        obj.SetActive(active);
    }

    [CommandCategory("Objects")]
    [HideNextLastPorts]
    public static bool IsObjectActive(GameObject obj)
    {
        // activeSelf reflects only this object's own flag, so it can be true while an inactive
        // parent hides the object.
        return obj.activeSelf;
    }

    /// <summary>
    /// Tweens the glow intensity from its current value to the target, with t as normalized
    /// progress. A 2 s duration at 60 fps takes about 120 frames. A zero duration makes the
    /// division infinite, and the clamped Lerp then sets the target on the first frame.
    /// </summary>
    [CommandCategory("Objects")]
    public static IEnumerator FadeGlowingObject(GlowingObject obj, float intensity, float duration)
    {
        var startInten = obj.intensity;
        float t = 0;
        while (t < 1f)
        {
            t += Time.deltaTime / duration;
            obj.intensity = Mathf.Lerp(startInten, intensity, t);
            yield return null;
        }
    }

    [CommandCategory("Particles")]
    public static void PlayParticle(ParticleSystem particle)
    {
        particle.Play();
    }

    [CommandCategory("Particles")]
    public static IEnumerator FadeParticle(FadeParticle particle, float targetPercent = 1f, float time = 1f)
    {
        // Runs the particle's own emission fade through AsyncHelper and waits for it to finish.
        yield return AsyncHelper.StartCoroutine(particle.FadeEmission(targetPercent, time));
    }

    [CommandCategory("Particles")]
    public static void StopParticle(ParticleSystem particle)
    {
        particle.Stop();
    }

    /// <summary>
    /// Integers and flags live in GameVariableBank storage and are addressed by entry id. Floats,
    /// strings and IncrementInteger use GlobalVariableManager with string keys, so IncrementInteger
    /// does not change the values GetInteger reads.
    /// </summary>
    [AlwaysActive]
    [HideNextLastPorts]
    [ParameterClassType("key", "GlobalVariableIntParameter")]
    [CommandCategory("Variables")]
    public static int GetInteger(GameVariableBank bank, IntegerGameVariable variable)
    {
        // Resolves the variable's name to its entry in the bank, then reads the number stored
        // under that entry's id.
        return GameInstance.current.variables.GetNumber(bank, bank.GetEntryByName(variable.name).id);
    }

    [AlwaysActive]
    [HideNextLastPorts]
    [ParameterClassType("key", "GlobalVariableFloatParameter")]
    [CommandCategory("Variables")]
    public static float GetFloat(string key)
    {
        return GlobalVariableManager.main.GetFloat(key);
    }

    [AlwaysActive]
    [HideNextLastPorts]
    [ParameterClassType("key", "GlobalVariableBoolParameter")]
    [CommandCategory("Variables")]
    public static bool GetFlag(GameVariableBank bank, BooleanGameVariable variable)
    {
        // An unknown variable name is logged, and the flag reads as false instead of throwing.
        var entry = bank.GetEntryByName(variable.name);
        if (entry != null)
        {
            return GameInstance.current.variables.GetState(bank, entry.id);
        }
        else
        {
            Debug.LogError($"Could not find variable {variable.name} in bank {bank.name}!");
            return false;
        }
    }

    [AlwaysActive]
    [HideNextLastPorts]
    [ParameterClassType("key", "GlobalVariableStringParameter")]
    [CommandCategory("Variables")]
    public static string GetString(string key)
    {
        return GlobalVariableManager.main.GetString(key);
    }

    [CommandCategory("Variables")]
    [ParameterClassType("key", "GlobalVariableIntParameter")]
    public static void SetInteger(GameVariableBank bank, IntegerGameVariable variable, int value)
    {
        // Looks up the entry id by the variable's name, as GetInteger does, so both commands
        // address the same storage slot.
        GameInstance.current.variables.SetNumber(bank, bank.GetEntryByName(variable.name).id, value);
    }

    [CommandCategory("Variables")]
    [ParameterClassType("key", "GlobalVariableFloatParameter")]
    public static void SetFloat(string key, float value)
    {
        GlobalVariableManager.main.SetFloat(key, value);
    }

    [CommandCategory("Variables")]
    [ParameterClassType("key", "GlobalVariableBoolParameter")]
    public static void SetFlag(GameVariableBank bank, BooleanGameVariable variable, bool value=true)
    {
        GameInstance.current.variables.SetState(bank, bank.GetEntryByName(variable.name).id, value);
    }

    [CommandCategory("Variables")]
    [ParameterClassType("key", "GlobalVariableStringParameter")]
    public static void SetString(string key, string value)
    {
        GlobalVariableManager.main.SetString(key, value);
    }

    [CommandCategory("Variables")]
    [ParameterClassType("key", "GlobalVariableIntParameter")]
    public static void IncrementInteger(string key, int increment = 1)
    {
        // Reads, adds and writes back under the same key; a negative increment counts down.
        GlobalVariableManager.main.SetInt(key, GlobalVariableManager.main.GetInt(key) + increment);
    }

    [AlwaysActive]
    [HideNextLastPorts]
    [ParameterClassType("key", "GlobalVariableStringParameter")]
    [CommandCategory("Variables")]
    public static bool GetStringEqual(string key, string comparison)
    {
        // Uses C# string equality, which is ordinal and case-sensitive, so "Yes" does not match
        // "yes".
        return GlobalVariableManager.main.GetString(key) == comparison;
    }

    #endregion
}
