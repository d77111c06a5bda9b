/*
 * Drives the game from its first scene through the engine harness and checks boot, saving, chapter
 * flow, asset bundles and save profiles. Each test writes any save files it wants loaded, starts
 * the player and runs frames until a known log line or scene appears. It then inspects the
 * captured log, the save files on disk, the loaded scenes, FB.LoggedEvents and the live
 * controller. The log list filled by the constructor is the state every helper shares, and the
 * game must be started only after the saves are written, because boot reads them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.iOS;
using UnityEngine.SceneManagement;
using VelveZo.AssetBundleManagement;
using VelveZo.Core.GameInstancing;
using VelveZo.Progression;
using VelveZo.Save;
using VelveZo.Variables;
using Xunit;

/// <summary>
/// The start of the game from the player's first scene: boot, saves, chapters from the shipped bundles.
/// </summary>
public class BootTests : EngineTest
{
    /// <summary>
    /// The chapter tests wait for this logged line as the sign that a chapter scene has been
    /// entered.
    /// </summary>
    const string ChapterBegun = "No progression managers found in this scene!";
    /// <summary>
    /// Every message logged while a test runs, in arrival order; Logged and the failure text in
    /// Play read it.
    /// </summary>
    readonly List<string> _log = new List<string>();

    public BootTests()
    {
        // Only the message text is kept, so the checks against it compare whole lines exactly.
        Application.logMessageReceived += (text, stack, type) => _log.Add(text);
    }

    static RalraniaGameController Controller => (RalraniaGameController)GameManager.main.gameController;
    /// <summary>
    /// Profiles map to files named profile + ".nts" under the save folder, e.g. "gamesave" to
    /// save/gamesave.nts.
    /// </summary>
    string SaveFile(string profile) => Path.Combine(dataPath, "save", profile + ".nts");
    bool Logged(string line) => _log.Contains(line);
    /// <summary>
    /// Lowercase hex of the MD5 of the UTF-8 text, two digits per byte, so always 32 characters;
    /// chapter paths are stored in the save in this form.
    /// </summary>
    static string Md5(string text) => string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
    /// <summary>
    /// The success check runs inside the callback, and SaveProfilesAnswerOnTheCallersThread shows
    /// that callback fires before SaveAsync returns, so the file is on disk when this helper
    /// returns.
    /// </summary>
    static void WriteSave(string profile, SaveData data) => new FileSystemSaveAsyncInterface(profile).SaveAsync(data, ok => Assert.True(ok));

    // Starts the game as the player does and runs frames until the condition holds.
    void Play(Func<bool> until)
    {
        Player.Start();
        // If the condition does not hold within the limit of 20, the assertion fails with the
        // whole log as its message.
        Assert.True(Engine.RunUntil(until, 20), string.Join("\n", _log));
    }

    static RalraniaEpisodeList EpisodeList()
    {
        RalraniaEpisodeList list = null;
        // The list may answer on a later frame, so frames are run until the callback has set it.
        MainEpisodeList.Request(l => list = l);
        Assert.True(Engine.RunUntil(() => list != null, 5));
        return list;
    }

    /// <summary>
    /// Two frames after start, the controller exists and, with no save files, new ones are created;
    /// no game instance exists before a chapter begins.
    /// </summary>
    [Fact]
    public void BootMakesTheControllerFromTheFirstScene()
    {
        Player.Start();
        Engine.Step(2);

        Assert.IsType<RalraniaGameController>(GameManager.main.gameController);
        Assert.Same(Controller, RalraniaGameController.tempMain);
        Assert.Null(GameManager.main.gameInstance);
        Assert.True(Logged("No save data. Creating new files."));

        // A GameManager waking in a scene loaded over the first leaves the running game alone.
        var controller = GameManager.main.gameController;
        // A second GameManager component is created here to check that the existing controller is
        // kept.
        new GameObject("GameManager").AddComponent<GameManager>();
        Assert.Same(controller, GameManager.main.gameController);
    }

    /// <summary>
    /// With no saves, the game writes a main save with episode 0 in progress and loads episode 0,
    /// chapter 0 without resuming.
    /// </summary>
    [Fact]
    public void FirstLaunchWritesTheSaveAndStartsTheFirstChapter()
    {
        Play(() => Logged(ChapterBegun));

        Assert.True(Logged("Chapter load initiated: EP0 CH0  resuming: False"));
        string save = File.ReadAllText(SaveFile("gamesave"));
        Assert.Contains("\"__type\":\"RalraniaMainSaveData\"", save);
        Assert.Contains("\"episodeInProgress\":0", save);
        Assert.Equal("The Letter", Controller.mainRalraniaInstance.currentChapter.Title);
        Assert.Equal("Chapter1", SceneManager.GetActiveScene().name);
        // The Loading scene has been unloaded once the chapter scene is active.
        Assert.False(SceneManager.GetSceneByName("Loading").isLoaded);
        Assert.Contains(FB.LoggedEvents, e => e.Name == "play_chapter");
    }

    [Fact]
    public void LaunchWithASaveRestoresItAndAsksForTheMenuOnce()
    {
        // Chapter index 2, the achievement warning flag, music off and one unlocked chapter are
        // each read back below from the controller.
        var save = new RalraniaMainSaveData { currentChapterIndex = 2, disableAchievementModeWarning = true };
        save.audioSettings.musicEnabled = false;
        // Unlocked chapters are stored as hashes of their paths, so the path is hashed the same
        // way here.
        save.unlockedChapterSettings.unlockedChapterHashes.Add(Md5("chapters/Chapter2"));
        WriteSave("gamesave", save);

        Play(() => Logged("Loading Main Menu"));
        // Five more frames give a repeated load or menu request the time to appear before the
        // Single checks below.
        Engine.Step(5);

        Assert.DoesNotContain(_log, l => l.StartsWith("Could not load file"));
        Assert.Single(_log, l => l == "Loaded successfully");
        Assert.Single(_log, l => l == "Loading Main Menu");
        Assert.True(SceneManager.GetSceneByName("HomeMenu").isLoaded);
        Assert.True(Logged("Trying to hide splash screen"));
        Assert.True(Controller.DisableAchievementModeWarning);
        Assert.False(Controller.audioManager.MusicEnabled);
        Assert.True(Controller.UnlockedChapters.IsChapterUnlocked("chapters/Chapter2"));
        // Loading a save with no chapter in progress stops at the menu, so no game instance is
        // made.
        Assert.Null(Controller.mainInstance);
    }

    [Fact]
    public void ResumeLoadsTheChapterInProgressWithItsSavedState()
    {
        // Episode 0, chapter 1 in progress makes boot resume it, which the log shows as "EP0 CH1
        // resuming: True".
        WriteSave("gamesave", new RalraniaMainSaveData { currentChapterIndex = 1, episodeInProgress = 0, chapterInProgress = 1 });
        var temp = new RalraniaSaveData { environmentHint = "Look by the well." };
        temp.variableBlobs.Add(new GameVariableSaveBlob("crossing"));
        temp.progressBlobs.Add(new ProgressMapSaveBlob("StoryMap") { pathTaken = new List<int> { 1, 2 } });
        temp.achievementsData.unlockedAchievementIDs.Add("ch1_a");
        var record = new JalriRixChoiceRecordBlob { script = "crossing" };
        // Choice 7 of the script "crossing" records option 2, read back below through
        // GetChoiceRecord.
        record.SetChoiceRecord(7, 2);
        temp.nsChoiceBlobs.Add(record);
        var rain = new GameObject("Rain").AddComponent<AudioSource>();
        rain.volume = 0.3f;
        // The rain source's volume of 0.3 is stored in the temp save under the object's name
        // "Rain".
        temp.audioSourceStates.GetDataFromAudioSources(new[] { rain });
        WriteSave("currentplay", temp);
        // The chapter scene creates its own "Rain" source set to play on awake; the restored state
        // must win over that, leaving volume 0.3 and not playing.
        Engine.RegisterScene("Chapter2", scene => {
            var source = new GameObject("Rain").AddComponent<AudioSource>();
            source.clip = AudioClip.Create("rain", 60f);
            source.playOnAwake = true;
        });

        Play(() => Logged(ChapterBegun));

        Assert.True(Logged("Chapter load initiated: EP0 CH1  resuming: True"));
        RalraniaGameInstance instance = Controller.mainRalraniaInstance;
        Assert.Equal("The Crossing", instance.currentChapter.Title);
        Assert.Equal("Look by the well.", instance.savedEnvironmentHint);
        Assert.Equal(2, instance.GetChoiceRecord("crossing", 7));
        Assert.True(instance.achievementsManager.IsAchievementUnlocked("ch1_a"));
        Assert.True(instance.progressionManager.IsProgressNodeActive(instance.currentChapter.chapterNode));
        Assert.Contains(instance.variables.ToSaveData(), b => b.saveKey == "crossing");
        AudioSource restored = GameObject.Find("Rain").GetComponent<AudioSource>();
        Assert.Equal(0.3f, restored.volume);
        Assert.False(restored.isPlaying);
        Assert.Contains(FB.LoggedEvents, e => e.Name == "resume_chapter");
    }

    /// <summary>
    /// Losing focus saves both profiles, pauses, sets timeScale to 0 and schedules 4 local
    /// notifications; regaining focus undoes all of this.
    /// </summary>
    [Fact]
    public void SuspendSavesAndPausesAndResumeUndoesOnlyItsOwnPause()
    {
        Play(() => Logged(ChapterBegun));
        RalraniaGameInstance instance = Controller.mainRalraniaInstance;

        Engine.SendFocus(false);
        Assert.True(Logged("Suspend: Save success: True"));
        Assert.True(Logged("Temp data save success: True"));
        Assert.True(File.Exists(SaveFile("currentplay")));
        Assert.True(instance.Paused);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(4, NotificationServices.scheduledLocalNotifications.Length);

        Engine.SendFocus(true);
        Assert.False(instance.Paused);
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(NotificationServices.scheduledLocalNotifications);

        // A pause set before the suspend belongs to the player, so the resume that follows must
        // leave it in place.
        instance.Paused = true;
        Engine.SendFocus(false);
        Engine.SendFocus(true);
        Assert.True(instance.Paused);
    }

    [Fact]
    public void QuittingAChapterDropsItsTempProfileAndAsksForTheMenu()
    {
        Play(() => Logged(ChapterBegun));
        // Saving during a chapter writes the temp profile, which quitting is expected to delete.
        Controller.Save(ok => { });
        Assert.True(File.Exists(SaveFile("currentplay")));

        Controller.QuitChapter();
        Assert.True(Engine.RunUntil(() => Logged("Loading Main Menu"), 10));

        Assert.False(File.Exists(SaveFile("currentplay")));
        Assert.Contains("\"episodeInProgress\":-1", File.ReadAllText(SaveFile("gamesave")));
        Assert.False(SceneManager.GetSceneByName("Chapter1").isLoaded);
        Assert.True(SceneManager.GetSceneByName("HomeMenu").isLoaded);
        // Episode 0, chapter 0 is reported as "0-0" in the exit event.
        Assert.Equal("0-0", FB.LoggedEvents.Last(e => e.Name == "exit_chapter").Payload["chapter_num"]);
    }

    [Fact]
    public void EndingAChapterAdvancesCanonProgressAndAsksForTheSummary()
    {
        Play(() => Logged(ChapterBegun));
        // The node of episode 0's second chapter, which ending the first chapter is expected to
        // make active.
        ProgressNode second = EpisodeList()[0].Chapters[1].chapterNode;

        Controller.EndChapter();
        Assert.True(Engine.RunUntil(() => SceneManager.GetSceneByName("ChapterSummaryMenu").isLoaded, 10));

        Assert.True(Logged("Progressed chapter. current: Chapter2Node"));
        // The summary scene in this setup has no RalraniaSummaryMenu, so this log line is
        // expected.
        Assert.True(Logged("Could not find RalraniaSummaryMenu!"));
        Assert.True(Controller.CanonProgress.IsProgressNodeActive(second));
        string save = File.ReadAllText(SaveFile("gamesave"));
        Assert.Contains("\"currentChapterIndex\":1", save);
        Assert.Contains("\"episodeInProgress\":-1", save);
        Assert.False(File.Exists(SaveFile("currentplay")));
    }

    /// <summary>
    /// Chapter index 1 with chapter 0 in progress is a replay: ending it leaves the canon progress
    /// and index unchanged but keeps the chapter's achievement.
    /// </summary>
    [Fact]
    public void EndingAReplayedChapterKeepsCanonProgressButItsAchievements()
    {
        // Both saves carry the same canon path 1, 2, so the replay starts where canon already
        // stands.
        var canon = new ProgressMapSaveBlob("StoryMap") { pathTaken = new List<int> { 1, 2 } };
        var main = new RalraniaMainSaveData { currentChapterIndex = 1, episodeInProgress = 0, chapterInProgress = 0 };
        main.progressBlobs.Add(canon);
        WriteSave("gamesave", main);
        var temp = new RalraniaSaveData();
        temp.progressBlobs.Add(canon);
        temp.achievementsData.unlockedAchievementIDs.Add("ch1_a");
        WriteSave("currentplay", temp);
        Play(() => Logged(ChapterBegun));

        Controller.EndChapter();
        Assert.True(Engine.RunUntil(() => SceneManager.GetSceneByName("ChapterSummaryMenu").isLoaded, 10));

        Assert.DoesNotContain(_log, l => l.StartsWith("Progressed chapter."));
        Assert.Contains("\"currentChapterIndex\":1", File.ReadAllText(SaveFile("gamesave")));
        Assert.Equal(1, Controller.GetUnlockedAchievementCount());
    }

    [Fact]
    public void DeletingTheSavesReloadsIntoTheFirstLaunch()
    {
        WriteSave("gamesave", new RalraniaMainSaveData());
        Play(() => Logged("Loading Main Menu"));
        RalraniaGameController before = Controller;

        Controller.DeleteSaves();
        Assert.False(File.Exists(SaveFile("gamesave")));
        Assert.False(File.Exists(SaveFile("currentplay")));

        Assert.True(Engine.RunUntil(() => Logged("No save data. Creating new files."), 10));
        Assert.NotSame(before, Controller);
        // The first scene's episode list is made anew, and only the live one listens for reloads.
        var onHardReload = (Delegate)typeof(RalraniaGameReloader).GetField("OnHardReload", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
        Assert.Equal(new[] { MainEpisodeList.Instance }, onHardReload.GetInvocationList().Select(d => d.Target).OfType<MainEpisodeList>());
    }

    [Fact]
    public void APlayedChapterIsStoredHashedAndThenCostsTheReplayPrice()
    {
        // Playing chapter 1 stores its path hash in the main save.
        Play(() => Logged(ChapterBegun));
        Assert.Contains(Md5("chapters/Chapter1"), File.ReadAllText(SaveFile("gamesave")));

        List<RalraniaChapter> chapters = EpisodeList()[0].Chapters;
        // The chapter just played costs 0, a chapter neither played nor unlocked costs 2, and
        // unlocking it brings the cost to 1.
        Assert.Equal(0u, Controller.GetTicketsRequiredToStartChapter(chapters[0]));
        Assert.Equal(2u, Controller.GetTicketsRequiredToStartChapter(chapters[1]));
        Controller.UnlockedChapters.UnlockChapter(chapters[1].id);
        Assert.Equal(1u, Controller.GetTicketsRequiredToStartChapter(chapters[1]));
    }

    [Fact]
    public void ABundleMissingFromTheManifestAnswersNullOnALaterFrameAndShowsTheConnectionError()
    {
        Play(() => Logged(ChapterBegun));
        // The JSON fills the object's private bundle and asset names; "music" is not a bundle in
        // the manifest.
        var missing = JsonUtility.FromJson<AssetBundleObject>("{\"_assetBundleName\":\"music\",\"_assetName\":\"Theme\"}");
        bool answered = false;
        // Starting from a non-null texture proves that the callback itself sets the result to
        // null.
        UnityEngine.Object result = new Texture2D(1, 1);

        missing.RequestObject(o => { answered = true; result = o; });
        // The answer is never given inside RequestObject; it arrives on a later frame.
        Assert.False(answered);
        Assert.True(Engine.RunUntil(() => answered, 5));

        Assert.Null(result);
        Assert.True(Logged("Asset bundle music is not in the manifest."));
        // The connection error scene loads a couple of frames after the failed request.
        Engine.Step(2);
        Assert.True(SceneManager.GetSceneByName("ConnectionError").isLoaded);
    }

    // A chapter card's scene request hands its thumbnail and header from the bundle to the caller.
    [Fact]
    public void ASceneRequestHandsItsThumbnailAndHeaderToTheCaller()
    {
        Play(() => Logged(ChapterBegun));
        var request = new GameObject("Chapter Card").AddComponent<RequestSceneLoad>();
        // The card's private thumbnail and header fields are filled from JSON, both naming assets
        // in the "chapterart" bundle.
        JsonUtility.FromJsonOverwrite("{\"_thumbnail\":{\"_assetBundleName\":\"chapterart\",\"_assetName\":\"Chapter1Thumbnail\"},"
            + "\"_header\":{\"_assetBundleName\":\"chapterart\",\"_assetName\":\"Chapter1Header\"}}", request);
        Texture2D thumbnail = null, header = null;
        request.RequestThumbnail(t => thumbnail = t);
        request.RequestHeader(t => header = t);
        Assert.True(Engine.RunUntil(() => thumbnail != null && header != null, 5));
        // The two textures differ in width, 256 and 1024, so the check shows each callback got its
        // own asset.
        Assert.Equal((256, 1024), (thumbnail.width, header.width));
    }

    [Fact]
    public void WithoutABucketSettingTheS3AddressIsNotReachedAndTheErrorShows()
    {
        // With the variable cleared, the manifest request goes to the default address, which the
        // harness reports as an unreachable host.
        Environment.SetEnvironmentVariable("S3_ROOT_URL", null);
        Player.Start();
        Engine.Run(2);

        Assert.True(Logged("Could not load the asset bundle manifest from https://s3-us-west-1.amazonaws.com/examplestudio.examplegame.deploy-us-west-1/: unreachable host"));
        Assert.True(SceneManager.GetSceneByName("ConnectionError").isLoaded);
        Assert.Null(Controller.mainInstance);
    }

    [Fact]
    public void SaveProfilesAnswerOnTheCallersThread()
    {
        var profile = new FileSystemSaveAsyncInterface("gamesave");
        // The loaded hint is compared in full, so a 20000-character value checks that nothing is
        // cut short in the round trip.
        var data = new RalraniaSaveData { environmentHint = new string('x', 20000) };
        int thread = Thread.CurrentThread.ManagedThreadId, savedOn = 0, loadedOn = 0;
        RalraniaSaveData loaded = null;

        profile.SaveAsync(data, ok => savedOn = Thread.CurrentThread.ManagedThreadId);
        profile.LoadAsync<RalraniaSaveData>((ok, d) => { loadedOn = Thread.CurrentThread.ManagedThreadId; loaded = d; });

        // Both thread IDs are read right after the calls return, so the callbacks have already run
        // on the calling thread.
        Assert.Equal(thread, savedOn);
        Assert.Equal(thread, loadedOn);
        Assert.Equal(data.environmentHint, loaded.environmentHint);
    }
}
