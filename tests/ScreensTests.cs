using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using VelveZo.Characters;
using VelveZo.Core;
using VelveZo.Core.GameInstancing;
using VelveZo.Progression;
using VelveZo.Save;
using Xunit;

/// <summary>
/// Story screens and menus: shots, busts, bubbles, choices, journal, title card, main, summary and
/// pause menus, synopsis, achievements.
/// </summary>
public class ScreensTests : EngineTest
{
    const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
    readonly List<string> _log = new List<string>();

    public ScreensTests()
    {
        // Statics the game keeps across scenes; a fresh engine starts them over.
        foreach (var (type, field) in new[] { (typeof(RalraniaGameInstance), "_current"), (typeof(RalraniaGameInstance), "_journalShots"),
            (typeof(GameInstance), "_current"), (typeof(GameManager), "_main"), (typeof(RalraniaShotDatabase), "_main"),
            (typeof(CharacterDatabase), "_main"), (typeof(RalraniaCharacterShot), "_currentShotCharacterID_Static") })
            type.GetField(field, All).SetValue(null, field.EndsWith("Static") ? string.Empty : null);
        typeof(RalraniaCharacterShot).GetField("_currentFraming", All).SetValue(null, RalraniaCharacterShot.ShotFraming.Left);
        typeof(RalraniaTextReplacements).GetField("_easterEggRandomValue", All).SetValue(null, -1f);
        Application.logMessageReceived += (text, stack, type) => _log.Add(type + ": " + text);
    }

    static void Set(object target, string field, object value)
    {
        for (var t = target.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, All);
            if (f != null) { f.SetValue(target, value); return; }
        }
        throw new ArgumentException(field);
    }

    static object Get(object target, string field) => target.GetType().GetField(field, All).GetValue(target);

    static string Ref(UnityEngine.Object o) => "{\"instanceID\":" + o.GetInstanceID() + "}";

    static T Asset<T>(string json) where T : ScriptableObject
    {
        var asset = ScriptableObject.CreateInstance<T>();
        JsonUtility.FromJsonOverwrite(json, asset);
        // A copy runs OnEnable with its fields set, as a loaded asset does.
        return UnityEngine.Object.Instantiate(asset);
    }

    // Builds T (and any more components asked for) on a new object, a prefab asset if asked, with every empty reference
    // to a component, GameObject or colour scheme filled as its scene or prefab fills it: a child object of its own,
    // itself built so; fields named "...Prefab" hold prefab assets. Awake runs once everything is set.
    static T Make<T>(Transform parent = null, bool prefab = false, params Type[] more) where T : Component
    {
        T made = null;
        Engine.Build(() => made = (T)Make(more.Prepend(typeof(T)).ToArray(), typeof(T).Name, parent, prefab, new List<Type>()));
        return made;
    }

    static Component Make(Type[] types, string name, Transform parent, bool prefab, List<Type> path)
    {
        var go = prefab ? Engine.NewPrefab(name) : new GameObject(name);
        go.AddComponent<RectTransform>();
        if (parent != null) go.transform.SetParent(parent, false);
        var all = types.Select(type => typeof(Transform).IsAssignableFrom(type) ? go.transform : go.GetComponent(type) ?? go.AddComponent(type)).ToList();
        foreach (var made in all)
        {
            path.Add(made.GetType());
            for (var t = made.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null || f.GetValue(made) is UnityEngine.Object o && o != null) continue;
                    var ft = f.FieldType;
                    bool isPrefab = f.Name.EndsWith("Prefab");
                    if (typeof(UIColorScheme).IsAssignableFrom(ft)) f.SetValue(made, ScriptableObject.CreateInstance(ft));
                    else if (ft == typeof(GameObject)) f.SetValue(made, Make(new[] { typeof(Transform) }, f.Name, go.transform, prefab, path).gameObject);
                    else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && path.Count < 7 && !path.Contains(ft))
                        f.SetValue(made, Make(new[] { ft }, f.Name, isPrefab ? null : go.transform, isPrefab || prefab, path));
                }
            path.RemoveAt(path.Count - 1);
        }
        return all[0];
    }

    // A speech bubble prefab as drawn: it fades through its canvas group and its tail is an image.
    static RalraniaSpeechBubble Bubble(RalraniaSpeechBubble bubble)
    {
        bubble.gameObject.AddComponent<CanvasGroup>();
        bubble.tail.gameObject.AddComponent<Image>();
        return bubble;
    }

    RalraniaEpisodeList _episodes;

    // An episode list as its bundle holds it, and the canon progress map "Canon" whose node n is chapter n's. Chapter
    // n is "Chapter n", titled "Tn", with achievements an and bn; chapter 1 is free, the others cost 2 tickets
    // (replay 1). The menu shows at least two cards more than there are chapters.
    RalraniaEpisodeList Episodes(params int[] chapterCounts)
    {
        var map = ScriptableObject.CreateInstance<ProgressionMap>();
        map.name = "Canon";
        var nodes = Enumerable.Range(1, chapterCounts.Sum()).Select(id =>
        {
            var node = ScriptableObject.CreateInstance<ProgressNode>();
            JsonUtility.FromJsonOverwrite("{\"_grph\":" + Ref(map) + ",\"_id\":" + id + ",\"_evs\":[{\"eventName\":\"default\"}],\"_portsJSON\":\"{\\\"_p\\\":[]}\"}", node);
            return node;
        }).ToArray();
        JsonUtility.FromJsonOverwrite("{\"_sGrphObjs\":[" + string.Join(",", nodes.Select(Ref)) + "],\"_entryID\":1}", map);
        for (int i = 1; i < nodes.Length; i++) nodes[i - 1].GetPort("default").AddConnection(nodes[i].GetPort("In"));

        int n = 0;
        var episodes = chapterCounts.Select((count, e) => Asset<RalraniaEpisode>("{\"Title\":\"Episode " + (e + 1) + "\",\"Chapters\":[" + string.Join(",",
            Enumerable.Range(0, count).Select(c => { n++; return "{\"_title\":\"T" + n + "\",\"_description\":\"D" + n + "\",\"_chapterNode\":" + Ref(nodes[n - 1])
                + ",\"_achievements\":[{\"_id\":\"a" + n + "\",\"_description\":\"Do a" + n + "\"},{\"_id\":\"b" + n + "\",\"_description\":\"Do b" + n + "\"}]"
                + ",\"_chapterScene\":{\"_assetBundleName\":\"chapters\",\"_assetName\":\"Chapter" + n + "\"}"
                + (n == 1 ? ",\"_overridePrice\":true,\"_price\":{\"FirstPlayTicketPrice\":0,\"ReplayTicketPrice\":0}" : "") + "}"; })) + "]}")).ToList();
        return _episodes = Asset<RalraniaEpisodeList>("{\"Episodes\":[" + string.Join(",", episodes.Select(Ref)) + "],\"MinEpisodesToShow\":" + (n + 2)
            + ",\"DefaultPrice\":{\"FirstPlayTicketPrice\":2,\"ReplayTicketPrice\":1},\"RateAppPromptChapters\":[2]}");
    }

    // The canon save of a player who has reached chapter `at` (the ones before it passed), with these achievements
    // and unlocked chapters.
    RalraniaMainSaveData Save(int at, string[] achievements, params int[] unlocked)
    {
        var save = new RalraniaMainSaveData { currentEpisodeIndex = 0, currentChapterIndex = at - 1 };
        save.progressBlobs.Add(new ProgressMapSaveBlob("Canon") { pathTaken = Enumerable.Range(1, at).ToList() });
        save.achievementsData.unlockedAchievementIDs.AddRange(achievements);
        var chapters = new UnlockedChapterManager();
        foreach (int c in unlocked) chapters.UnlockChapter("chapters/Chapter" + c);
        save.unlockedChapterSettings.unlockedChapterHashes.AddRange(chapters.GetAllUnlockedChapterHashes());
        return save;
    }

    // Starts the game as the host does, from its first scene, over this save; the menus' scenes hold what their
    // scenes hold. The episode list has arrived.
    RalraniaGameController Boot(RalraniaMainSaveData save)
    {
        if (save != null) new FileSystemSaveAsyncInterface("gamesave").SaveAsync(save, ok => { });
        Engine.BuildScenes.AddRange(new[] { "GameManager", "Chapter1" });
        ChapterAssets();
        Engine.RegisterScene("PauseMenu", s => Make<RalraniaPauseMenu>());
        Engine.RegisterScene("HomeMenu", s => Make<RalraniaMainMenu>());
        Engine.RegisterScene("ChapterSummaryMenu", s => Make<RalraniaSummaryMenu>());
        Engine.Build(() =>
        {
            var sounds = new GameObject("Ralrania Audio").AddComponent<RalraniaCommonAudio>();
            sounds.SpeechBubbleTap = sounds.ChoiceMade = sounds.JournalTransition = sounds.AchievementUnlocked = AudioClip.Create("Sound", 0.2f);
            Set(new GameObject("MainEpisodeList").AddComponent<MainEpisodeList>(), "_episodeList", _episodes);
            JsonUtility.FromJsonOverwrite("{\"_gameControllerType\":\"RalraniaGameController\"}", new GameObject("GameManager").AddComponent<GameManager>());
        });
        Engine.Step(5);
        return (RalraniaGameController)GameManager.main.gameController;
    }

    RalraniaCharacterShot _bustShot;
    RalraniaTextReplacements _replacements;
    readonly Dictionary<string, GameObject> _busts = new Dictionary<string, GameObject>();

    // What a chapter loads from Resources and its scenes: the shot database with the title card and the character
    // bust shot, the characters Ava (612781639, with a coat costume) and Bo (2, name hidden), the panel camera, the
    // achievement message, the common sounds and the journal scene.
    void ChapterAssets()
    {
        _replacements = Asset<RalraniaTextReplacements>("{\"NewlineSymbols\":[\"|\"],\"Replacements\":[{\"Search\":\"Ava\",\"Replace\":\"AVA\"}],"
            + "\"SecretEasterEggReplacements\":[{\"Search\":\"friend\",\"Replace\":\"fiend\"}]}");
        var title = Make<RalraniaShot>(null, true, typeof(TitleCard), typeof(Animator));
        title.GetComponent<Animator>().defaultStateLength = 2f;
        _bustShot = Make<RalraniaCharacterShot>(null, true, typeof(CanvasGroup));
        foreach (var slot in _bustShot.GetComponentsInChildren<RalraniaSpeechBubbleSlot>(true)) Bubble(slot.bubblePrefab).SearchAndReplace = _replacements;
        var choices = _bustShot.choiceBubbles;
        choices.options = Enumerable.Range(0, 3).Select(i => Make<RalraniaOptionBubble>(choices.transform, true, typeof(WriteSpriteController))).ToList();
        foreach (var option in choices.options) option.fillObject.gameObject.AddComponent<WriteSpriteController>();
        Engine.RegisterResource("SingletonAssets/RalraniaShotDatabase", Asset<RalraniaShotDatabase>("{\"_entries\":[{\"_id\":\"889009584\",\"shotPrefab\":"
            + Ref(title) + "},{\"_id\":\"527758623\",\"shotPrefab\":" + Ref(_bustShot) + "}]}"));

        foreach (var bust in new[] { "Ava", "AvaCoat", "Bo" }) (_busts[bust] = Engine.NewPrefab(bust)).AddComponent<Animator>();
        var ava = Asset<RalraniaCharacter>("{\"localizedCharacterName\":\"Ava\",\"bust\":" + Ref(_busts["Ava"].GetComponent<Animator>())
            + ",\"costumes\":[{\"costumeID\":\"coat\",\"bust\":" + Ref(_busts["AvaCoat"].GetComponent<Animator>()) + "}]}");
        var bo = Asset<RalraniaCharacter>("{\"localizedCharacterName\":\"Bo\",\"bust\":" + Ref(_busts["Bo"].GetComponent<Animator>()) + "}");
        Engine.RegisterResource("SingletonAssets/CharacterDatabase", Asset<CharacterDatabase>("{\"_entries\":[{\"_id\":\"612781639\",\"_name\":\"Ava\",\"characterProfile\":"
            + Ref(ava) + "},{\"_id\":\"2\",\"_name\":\"Bo\",\"showName\":false,\"characterProfile\":" + Ref(bo) + "}]}"));

        var panel = Make<RalraniaPanelCamera>(null, true);
        panel.gameObject.tag = "PanelCamera";
        Engine.RegisterResource("PanelCamera", panel.gameObject);
        var message = Make<RalraniaAchievementMessage>(null, true);
        message.EpisodeList = _episodes;
        Engine.RegisterResource("Achievement UI Canvas", message.gameObject);

        Engine.RegisterScene("JournalScene", s =>
        {
            var camera = Make<JournalCamera>();
            new GameObject("Camera", typeof(Camera)).transform.SetParent(camera.transform);
            camera.movementTime = 0.5f;
            camera.movementAnimationCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
            camera.shotPositions = Enumerable.Range(0, 3).Select(i => new GameObject("Position " + i) { transform = { position = new Vector3(100 * i, 0, 0) } }.transform).ToList();
            var list = Make<JournalShotList>();
            list.shots = Enumerable.Range(0, 2).Select(i =>
            {
                var shot = Make<RalraniaJournalShot>(list.transform);
                Set(shot, "_journalSlots", Enumerable.Range(0, 2).Select(j => new RalraniaJournalShot.JournalEntrySlot
                    { textObject = Bubble(Make<RalraniaSpeechBubble>(shot.transform)), imageObject = Make<Image>(shot.transform) }).ToList());
                return shot;
            }).ToList();
        });
    }

    static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    static void Press(Button button) => button.onClick.Invoke();

    static List<T> Children<T>(Transform parent) => parent.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.GetComponent<T>()).Where(c => c != null).ToList();

    // A chapter started from a fresh game (chapter 1 of episode 1) and running.
    RalraniaGameInstance Chapter(params int[] chapterCounts)
    {
        Episodes(chapterCounts.Length > 0 ? chapterCounts : new[] { 2 });
        Boot(null);
        Engine.Run(3f);
        return RalraniaGameInstance.current;
    }

    static DialogueLine Line(string character, string text) => new DialogueLine("", text) { character = character };

    static void Tap()
    {
        Input.SetMouseButton(0, true);
        Engine.Step();
        Input.SetMouseButton(0, false);
        Engine.Step();
    }

    // Job 1: the main menu lists each episode's chapter cards with their lock state and achievement ticks,
    // placeholders up to the minimum, the next chapter on the banner, and asks before exiting on back.
    [Fact]
    public void MainMenuListsChapterCardsPlaceholdersAndBanner()
    {
        Episodes(3, 2);
        _episodes.ComingSoonBanners.Add(JsonUtility.FromJson<RalraniaComingSoonBanner>("{\"_banner\":{\"_assetBundleName\":\"chapterart\",\"_assetName\":\"Chapter2Header\"},\"_title\":\"Coming soon\"}"));
        var game = Boot(Save(3, new[] { "b1" }, 1, 2));
        var menu = Find<RalraniaMainMenu>();
        Assert.True(menu.MainParent.gameObject.activeSelf);

        var episodes = Children<UIEpisodeSelector>(menu.EpisodeParent);
        Assert.Equal(new[] { "Episode 1", "Episode 2" }, episodes.Select(e => e.TitleText.text));
        var cards = episodes.SelectMany(e => e.chapterSelectors).ToList();
        Assert.Equal(Enumerable.Range(1, 5).Select(c => "Chapter " + c), cards.Select(c => c.Title.text));
        Assert.Equal(new[] { false, false, false, true, true }, cards.Select(c => c.IsLocked));
        Assert.False(cards[3].LoadButton.interactable);
        Assert.Equal(new[] { false, true }, Children<UIMiniAchievementItem>(cards[0].AchievementsParent).Select(a => a.IsComplete));

        Assert.Equal(new[] { "Chapter 6", "Chapter 7" }, Children<UILockedChapter>(menu.LockedChapterArea.LockedChapterParent).Select(c => c.ChapterText.text));
        Assert.Equal("Chapter 3", menu.NextChapterSelector.ReferenceText.text);
        Assert.Equal("T3", menu.NextChapterSelector.TitleText.text);

        // Set up again, the built menu still lists each episode and coming-soon banner once.
        menu.Setup((ProgressionManager)Get(game, "_canonProgress"), (RalraniaAchievementManager)Get(game, "_achievementManager"), 0, 2, -1, -1);
        Engine.Step(5);
        Assert.Equal(new[] { "Episode 1", "Episode 2" }, Children<UIEpisodeSelector>(menu.EpisodeParent).Select(e => e.TitleText.text));
        Assert.Equal(new[] { "Coming soon" }, Children<UIComingSoonBanner>(menu.transform).Select(b => b.Title.text));

        Input.SetKey(KeyCode.Escape, true);
        Engine.Step();
        Input.SetKey(KeyCode.Escape, false);
        Engine.Step(20);
        var exit = Find<UIConfirmationOverlay>();
        Assert.Equal("EXIT GAME", exit.TitleText.text);
        Press(exit.YesButton);
        Engine.Step(20);
        Assert.True(Engine.QuitRequested);
    }

    // Job 2: a card opens the chapter's synopsis; play spends the first-play price and hands the chapter to the game.
    [Fact]
    public void PickedChapterShowsSynopsisAndPlaysForItsPrice()
    {
        Episodes(3);
        var game = Boot(Save(3, new[] { "a3" }, 1, 2));
        PlayFab.PlayFabServerStandIn.SetBalance("TK", 5);
        Press(Children<UIEpisodeSelector>(Find<RalraniaMainMenu>().EpisodeParent)[0].chapterSelectors[2].LoadButton);
        Engine.Step(10);

        var synopsis = Find<UISynopsisOverlay>();
        Assert.Equal(new[] { "Chapter 3", "T3", "D3" }, new[] { synopsis.ReferenceText.text, synopsis.TitleText.text, synopsis.DescriptionText.text });
        Assert.Equal(new[] { ("Do a3", true), ("Do b3", false) }, Children<UIAchievementItem>(synopsis.AchievementParent).Select(a => (a.DescriptionText.text, a.CompletedImage.gameObject.activeSelf)));
        Assert.True(synopsis.TicketImage.gameObject.activeSelf);

        Press(synopsis.HeaderButton);
        Engine.Run(3f);
        Assert.Equal(3, PlayFab.PlayFabServerStandIn.GetBalance("TK"));
        Assert.True(game.UnlockedChapters.IsChapterUnlocked("chapters/Chapter3"));
        Assert.Contains("Log: Unlock Chapter: Save success: True", _log);
        Assert.Contains("Log: Chapter load initiated: EP0 CH2  resuming: False", _log);
    }

    // Job 3: after a chapter the summary types in its achievements, counts them, offers the next chapter, and replays
    // the last one for its replay price.
    [Fact]
    public void SummaryShowsAchievementsAndNextChapterAndReplays()
    {
        Episodes(2, 1);
        var game = Boot(Save(3, new[] { "a1", "b1", "a2" }, 1, 2));
        PlayFab.PlayFabServerStandIn.SetBalance("TK", 1);
        game.LoadChapterSummaryMenu(0, 1, 1, 0);
        Engine.Run(6f);

        var summary = Find<RalraniaSummaryMenu>();
        var items = Children<UIAchievementItem>(summary.AchievementParent);
        Assert.Equal(new[] { "Do a2", "Do b2" }, items.Select(a => a.DescriptionText.text.Replace("<color=#0000></color>", "")));
        Assert.Equal(new[] { true, false }, items.Select(a => a.CompletedImage.gameObject.activeSelf));
        Assert.Equal("3 of 6 achievements unlocked.", summary.AchievementsHint.text);
        Assert.Equal(0.5f, summary.AchievementPercentImage.fillAmount);
        Assert.Equal("Chapter 3", summary.NextChapterSelector.ReferenceText.text);
        Assert.Equal("D3", summary.NextChapterDescriptionText.text);
        Assert.True(summary.NextChapterSelector.TicketSymbol.gameObject.activeSelf);
        Assert.False(summary.NoMoreChaptersParent.gameObject.activeSelf);

        // The chapter was passed, so replaying asks first.
        Press(summary.LastChapterReplayButton);
        Engine.Step(20);
        Assert.Equal(1, PlayFab.PlayFabServerStandIn.GetBalance("TK"));
        Press(Find<UIAchievementModeOverlay>().YesButton);
        Engine.Run(2f);
        Assert.Equal(0, PlayFab.PlayFabServerStandIn.GetBalance("TK"));
        Assert.Contains("Log: Chapter load initiated: EP0 CH1  resuming: False", _log);
    }

    // Job 4: pausing stops time and the instance and shows the chapter with its achievements; closing restores both;
    // quit asks, then quits the chapter.
    [Fact]
    public void PauseMenuFreezesShowsChapterAndQuits()
    {
        var instance = Chapter();
        var pause = Find<RalraniaPauseMenu>();
        instance.achievementsManager.SetAchievement("b1");

        Press(pause.PauseButton);
        Engine.Step(20);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(instance.Paused);
        Assert.Equal("Chapter 1", pause.ChapterReferenceText.text);
        Assert.Equal("T1", pause.ChapterTitleText.text);
        Assert.Equal(new[] { ("Do a1", false), ("Do b1", true) }, Children<UIAchievementItem>(pause.AchievementParent).Select(a => (a.DescriptionText.text, a.CompletedImage.gameObject.activeSelf)));

        Press(pause.CloseButton);
        Engine.Step(20);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(instance.Paused);

        pause.ShowQuitConfirmation();
        Engine.Step(20);
        var quit = Find<UIConfirmationOverlay>();
        Assert.Equal("Are you sure? You will lose all progress in this chapter.", quit.MessageText.text);
        Press(quit.YesButton);
        Engine.Run(2f);
        Assert.Contains("Log: Quitting chapter", _log);
        Assert.NotNull(Find<RalraniaMainMenu>());
    }

    // Job 5: shots switch with each transition, the first always at once; the bust shot names the speaker, places
    // the bust and swaps sides for a new speaker.
    [Fact]
    public void ShotsSwitchByTransitionAndBustShotFramesSpeakers()
    {
        var game = Chapter();
        var shots = game.shotManager;
        game.PreloadShot("527758623");
        var title = shots.GetTitleCard();
        game.ShowShot("527758623", RalraniaShotTransitionType.Fade);
        var bust = (RalraniaCharacterShot)shots.currentShot;
        Assert.True(bust.gameObject.activeSelf);

        game.ShowShot(title, RalraniaShotTransitionType.Crossfade);
        Assert.Same(title, shots.currentShot);
        Engine.Run(0.3f);
        Assert.InRange(bust.GetComponent<CanvasGroup>().alpha, 0.1f, 0.9f);
        Engine.Run(1.5f);
        Assert.False(bust.gameObject.activeSelf);

        game.ShowShot("527758623", RalraniaShotTransitionType.Fade);
        Assert.Same(title, shots.currentShot);
        Engine.Run(0.7f);
        Assert.Same(bust, shots.currentShot);
        game.ShowShot(title, RalraniaShotTransitionType.Slide);
        Assert.Same(title, shots.currentShot);
        Engine.Step(2);
        game.ShowShot("527758623", RalraniaShotTransitionType.Journal);
        Assert.Same(bust, shots.currentShot);
        bool settled = false;
        AsyncHelper.StartCoroutine(game.WaitForShotTransition(), () => settled = true);
        Engine.Run(0.2f);
        Assert.False(settled);
        Engine.Run(0.2f);
        Assert.True(settled);

        game.PlayLine(Line("612781639", "Hello there"), () => { });
        var right = (RalraniaCharacterPoseSlot)Get(bust, "rightMedium");
        var left = (RalraniaCharacterPoseSlot)Get(bust, "leftMedium");
        Assert.Equal("Ava(Clone)", right.current.name);
        Assert.Equal(0f, Shader.globals["_RalraniaBustFlip"]);
        Assert.Equal("Ava", ((RalraniaSpeechBubbleSlot)Get(bust, "rightBubbleSlot")).currentBubble.nameTextObject.text);
        Assert.True(right.current.GetComponent<Animator>().GetBool("talking"));

        game.PlayLine(Line("2", "Hi"), () => { });
        Assert.Equal("Bo(Clone)", left.current.name);
        Assert.Equal(1f, Shader.globals["_RalraniaBustFlip"]);
        Assert.Equal("", ((RalraniaSpeechBubbleSlot)Get(bust, "leftBubbleSlot")).currentBubble.nameTextObject.text);

        // Back to a shot before its delay has removed it: it stays shown, and taps stay off while a shot is shown.
        bust.deleteDelay = 0.5f;
        game.ShowShot(title, RalraniaShotTransitionType.Slide);
        Engine.Run(0.2f);
        game.ShowShot("527758623", RalraniaShotTransitionType.Slide);
        Engine.Run(0.5f);
        Assert.True(bust.gameObject.activeSelf);
        Assert.True(Tapable.globalDisable);
    }

    // A line by a character with no bust, or with no bust profile at all, plays and completes.
    [Fact]
    public void LinesByCharactersWithoutABustStillPlay()
    {
        var game = Chapter();
        AsyncHelper.StartCoroutine(StaticScriptCommands.ShowCharacterBustShot(RalraniaShotTransitionType.Cut));
        Engine.Step();
        CharacterDatabase.main.GetCharacter<RalraniaCharacter>("2").bust = null;
        CharacterDatabase.main.GetEntry("612781639").characterProfile = null;
        game.shotManager.PreloadCharacterBust("2");
        Assert.Contains("Error: Could not find bust '2' with costume ID '", _log);
        int done = 0;
        foreach (var speaker in new[] { "2", "612781639" })
        {
            game.PlayLine(Line(speaker, "Hi"), () => done++);
            Engine.Run(1f);
            Tap();
        }
        Assert.Equal(2, done);
    }

    // Job 6: a line's text goes through the replacements and is revealed at the text speed; a tap finishes it, the
    // next tap completes the line.
    [Fact]
    public void SpeechBubbleRevealsReplacedTextAndWaitsForTaps()
    {
        var game = Chapter();
        AsyncHelper.StartCoroutine(StaticScriptCommands.ShowCharacterBustShot(RalraniaShotTransitionType.Cut));
        Engine.Step();
        var easterEgg = Make<TextReplacementEasterEggButton>();
        Engine.Step();
        Press(easterEgg.GetComponent<Button>());
        int done = 0;
        game.PlayLine(Line("612781639", "Ava, my friend|come here"), () => done++);
        var bubble = ((RalraniaSpeechBubbleSlot)Get(game.shotManager.currentShot, "rightBubbleSlot")).currentBubble;
        bubble.textSpeed = 10f;
        Engine.Run(0.5f);
        Assert.StartsWith("AVA", bubble.textObject.text);
        Assert.Contains("<color=#0000>", bubble.textObject.text);

        Tap();
        Assert.Equal("AVA, my fiend\ncome here<color=#0000></color>", bubble.textObject.text);
        Assert.Equal(0, done);
        Engine.Step(3);
        Tap();
        Assert.Equal(1, done);

        // Rich text is revealed letter by letter around its tags, never inside one.
        const string rich = "<i>Psst</i>, look <b>up</b>";
        game.PlayLine(Line("612781639", rich), () => done++);
        var hiddenFrom = new SortedSet<int>();
        for (int i = 0; i < 1000 && !bubble.textObject.text.EndsWith("<color=#0000></color>"); i++, Engine.Step())
            hiddenFrom.Add(bubble.textObject.text.IndexOf("<color=#0000>"));
        Assert.Equal(new[] { 0, 3, 4, 5, 6, 7, 11, 12, 13, 14, 15, 16, 17, 18, 21, 22, 23 }, hiddenFrom);

        // A slot's bubble removed and set again in one frame is a new bubble that stays.
        var slot = (RalraniaSpeechBubbleSlot)Get(game.shotManager.currentShot, "rightBubbleSlot");
        slot.Remove();
        var replaced = slot.Set();
        Engine.Step();
        Assert.True(replaced != null && replaced != bubble);
    }

    // Job 7: a choice shows one bubble per option; pressing one selects it on the choice.
    [Fact]
    public void ChoiceBubblesSelectThePressedOption()
    {
        var game = Chapter();
        AsyncHelper.StartCoroutine(StaticScriptCommands.ShowCharacterBustShot(RalraniaShotTransitionType.Cut));
        Engine.Step();
        var choice = new DialogueChoice();
        choice.options.Add(Line("612781639", " Stay "));
        choice.options.Add(Line("612781639", "Go"));
        var instance = game.InitiateChoice(choice);
        var bubbles = game.shotManager.currentShot.choiceBubbles.options;
        Assert.Equal(new[] { "Stay", "Go" }, bubbles.Where(b => b.gameObject.activeSelf).Select(b => b.textObject.text));

        UnityEngine.EventSystems.ExecuteEvents.Execute(bubbles[1].gameObject, new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current), UnityEngine.EventSystems.ExecuteEvents.pointerDownHandler);
        Engine.Run(0.5f);
        Assert.False(instance.wasSelected);
        Engine.Run(1f);
        Assert.Equal(1, instance.selectedIndex);
        Assert.False(bubbles[1].gameObject.activeSelf);
    }

    // Job 8: journal shots follow one another along the camera's positions, each line filling the next slot.
    [Fact]
    public void JournalFillsSlotsAndMovesTheCamera()
    {
        var game = Chapter();
        var drawing = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
        bool shown = false;
        AsyncHelper.StartCoroutine(StaticScriptCommands.ShowJournalShot(drawing), () => shown = true);
        Engine.Run(2f);
        Assert.True(shown);
        var camera = Find<JournalCamera>();
        var journal = (RalraniaJournalShot)game.shotManager.currentShot;
        Assert.Same(Find<JournalShotList>().shots[0], journal);
        Assert.Equal(new Vector3(0, 0, -10), camera.transform.position);

        int done = 0;
        var slots = (List<RalraniaJournalShot.JournalEntrySlot>)Get(journal, "_journalSlots");
        game.PlayLine(Line("612781639", "Dear diary"), () => done++);
        Engine.Run(1f);
        Assert.Same(drawing, slots[0].imageObject.sprite);
        Assert.True(journal.continueButton.gameObject.activeSelf);
        journal.Continue();
        Assert.Equal(1, done);
        game.PlayLine(Line("612781639", "Later on"), () => done++);
        Engine.Run(1f);
        Assert.StartsWith("Later on", slots[1].textObject.textObject.text);

        AsyncHelper.StartCoroutine(StaticScriptCommands.ShowJournalShot(null), () => { });
        Engine.Run(2f);
        Assert.Same(Find<JournalShotList>().shots[1], game.shotManager.currentShot);
        Assert.Equal(new Vector3(100, 0, -10), camera.transform.position);

        // The camera lets go of the shots it was given, all but the last.
        var pages = Enumerable.Range(0, 3).Select(i => Make<RalraniaJournalShot>()).ToList();
        pages.ForEach(camera.Advance);
        camera.RemoveOldShots();
        Engine.Step();
        Assert.Equal(new[] { true, true, false }, pages.Select(p => p == null));
    }

    // Job 9: the title card shows "Chapter N" and the title for its clip's length.
    [Fact]
    public void TitleCardShowsChapterForItsClip()
    {
        var game = Chapter();
        bool done = false;
        AsyncHelper.StartCoroutine(StaticScriptCommands.ShowTitleCard(), () => done = true);
        var card = game.shotManager.currentShot.GetComponent<TitleCard>();
        Assert.Equal("Chapter 1", card.chapterNumber.text);
        Assert.Equal("T1", card.chapterName.text);
        Engine.Run(1.8f);
        Assert.False(done);
        Engine.Run(0.4f);
        Assert.True(done);
    }

    // Job 10: an achievement unlocks once, shows its label, is kept when the chapter ends and shows as done.
    [Fact]
    public void AchievementUnlocksShowsAndIsKept()
    {
        var game = Chapter();
        StaticScriptCommands.UnlockRalraniaAchievement("b1");
        StaticScriptCommands.UnlockRalraniaAchievement("b1");
        Assert.Equal(1, game.achievementsManager.GetUnlockedAchievementCount());
        Assert.Equal("Do b1", Find<RalraniaAchievementMessage>().MessageText.text);

        // Shown again while the hide still shrinks the box, the new message stays up.
        var message = Find<RalraniaAchievementMessage>();
        message.Show("Do a1");
        Engine.Run(0.3f);
        message.Hide();
        Engine.Run(0.1f);
        message.Show("Do b1");
        Engine.Run(0.5f);
        Assert.True(message.MessageBox.gameObject.activeSelf);
        Assert.Equal(Vector3.one, message.MessageBox.localScale);

        StaticScriptCommands.EndChapterNoFade();
        Engine.Run(8f);
        var summary = Find<RalraniaSummaryMenu>();
        Assert.Equal(new[] { false, true }, Children<UIAchievementItem>(summary.AchievementParent).Select(a => a.CompletedImage.gameObject.activeSelf));
        RalraniaMainSaveData saved = null;
        new FileSystemSaveAsyncInterface("gamesave").LoadAsync<RalraniaMainSaveData>((ok, save) => saved = save);
        Assert.True(new RalraniaAchievementManager(saved.achievementsData).IsAchievementUnlocked("b1"));
        Assert.Equal(new[] { "b1" }, new RalraniaAchievementSaveBlob(new DataHelper(JsonUtility.ToJson(saved.achievementsData))).unlockedAchievementIDs);
    }

    // Too few tickets offer the store and leave the chapter locked; a passed chapter asks before it is replayed.
    [Fact]
    public void SynopsisOffersStoreWhenShortAndWarnsBeforeReplay()
    {
        Episodes(3);
        var game = Boot(Save(3, new string[0], 1));
        var cards = Children<UIEpisodeSelector>(Find<RalraniaMainMenu>().EpisodeParent)[0].chapterSelectors;
        PlayFab.PlayFabServerStandIn.SetBalance("TK", 1);
        Press(cards[2].LoadButton);
        Engine.Step(10);
        Press(Find<UISynopsisOverlay>().HeaderButton);
        Engine.Run(2f);
        Assert.NotNull(Find<UIStoreOverlay>());
        Assert.Equal(1, PlayFab.PlayFabServerStandIn.GetBalance("TK"));
        Assert.False(game.UnlockedChapters.IsChapterUnlocked("chapters/Chapter3"));

        Press(cards[0].LoadButton);
        Engine.Run(1f);
        Press(Find<UISynopsisOverlay>().HeaderButton);
        Engine.Run(1f);
        Assert.DoesNotContain(_log, l => l.Contains("Chapter load initiated"));
        Press(Find<UIAchievementModeOverlay>().YesButton);
        Engine.Run(1f);
        Assert.Contains("Log: Chapter load initiated: EP0 CH0  resuming: False", _log);
    }

    // The warning before achievement mode runs exactly one of its answers, once.
    [Theory]
    [InlineData("Yes", "play")]
    [InlineData("No", "cancel")]
    [InlineData("Close", "cancel")]
    public void AchievementModeWarningRunsOneAnswer(string press, string expected)
    {
        Episodes(3);
        Boot(Save(3, new string[0], 1));
        var answers = new List<string>();
        var warning = Find<RalraniaMainMenu>().ShowAchievementModeOverlay(() => answers.Add("play"), () => answers.Add("cancel"));
        Engine.Run(0.5f);
        Press(press == "Yes" ? warning.YesButton : press == "No" ? warning.NoButton : warning.CloseButton);
        Engine.Run(0.5f);
        Assert.Equal(new[] { expected }, answers);
    }

    // The banner offers the chapter in progress, with the achievements already won in it marked.
    [Fact]
    public void BannerOffersChapterInProgressWithItsAchievements()
    {
        Episodes(3);
        var save = Save(3, new[] { "a2" }, 1, 2);
        save.episodeInProgress = 0;
        save.chapterInProgress = 1;
        Boot(save);
        var banner = Find<RalraniaMainMenu>().NextChapterSelector;
        Assert.Equal("Chapter 2", banner.ReferenceText.text);
        Press(banner.LoadButton);
        Engine.Step(10);
        Assert.Equal(new[] { true, false }, Children<UIAchievementItem>(Find<UISynopsisOverlay>().AchievementParent).Select(a => a.CompletedImage.gameObject.activeSelf));
    }

    // After the last chapter of a short episode the summary offers no more chapters; home returns to the menu.
    [Fact]
    public void SummaryAfterTheLastChapterHasNoNextAndGoesHome()
    {
        Chapter(1);
        StaticScriptCommands.EndChapterNoFade();
        Engine.Run(6f);
        var summary = Find<RalraniaSummaryMenu>();
        Assert.True(summary.NoMoreChaptersParent.gameObject.activeSelf);
        Assert.False(summary.NextChapterParent.gameObject.activeSelf);

        Press(summary.HomeButton);
        Engine.Run(1f);
        Assert.NotNull(Find<RalraniaMainMenu>());
        Assert.False(UnityEngine.SceneManagement.SceneManager.GetSceneByName("ChapterSummaryMenu").isLoaded);
    }

    // A chapter listed for the rating prompt asks for a review once, also in a new player's first session.
    [Fact]
    public void SummaryAsksForAReviewOnceAfterListedChapters()
    {
        var game = Chapter();
        _episodes.RateAppPromptChapters = new List<int> { 1 };
        StaticScriptCommands.EndChapterNoFade();
        Engine.Run(6f);
        Assert.Equal("REVIEW US", Find<UIConfirmationOverlay>().TitleText.text);
        Assert.Equal(new[] { 1 }, ((RalraniaGameController)GameManager.main.gameController).chaptersWhereAPromptWasSeen);
    }

    // Journal text can't be tapped through before its half second, then can.
    [Fact]
    public void JournalTextIgnoresTapsForItsMinimumWait()
    {
        var game = Chapter();
        AsyncHelper.StartCoroutine(StaticScriptCommands.ShowJournalShot(null, false));
        Engine.Run(1f);
        var slots = (List<RalraniaJournalShot.JournalEntrySlot>)Get(game.shotManager.currentShot, "_journalSlots");
        slots[0].textObject.textSpeed = 1f;
        game.PlayLine(Line("612781639", "A long entry in the journal"), () => { });
        const string full = "A long entry in the journal<color=#0000></color>";
        Engine.Run(0.2f);
        Tap();
        Assert.NotEqual(full, slots[0].textObject.textObject.text);
        Engine.Run(0.4f);
        Tap();
        Assert.Equal(full, slots[0].textObject.textObject.text);
    }

    // Shot properties dress the bust shot, and its costume overrides hold after a crossfade too.
    [Fact]
    public void ShotPropertiesDressTheBustShotAfterACrossfade()
    {
        var game = Chapter();
        var properties = Asset<RalraniaShotProperties>("{\"showFog\":true,\"darkenAmount\":0.3,\"bustOverrides\":[{\"characterID\":\"612781639\",\"costumeID\":\"coat\"}]}");
        properties.background = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero);
        StaticScriptCommands.SetupShot(properties);
        game.ShowShot(game.shotManager.GetTitleCard(), RalraniaShotTransitionType.Cut);
        AsyncHelper.StartCoroutine(StaticScriptCommands.ShowCharacterBustShot(RalraniaShotTransitionType.Crossfade));
        Engine.Run(1f);
        var bust = (RalraniaCharacterShot)game.shotManager.currentShot;
        Assert.True(bust.isFogEnabled);
        Assert.Same(properties.background, ((Image)Get(bust, "backgroundImage")).sprite);
        Assert.Equal(0.3f, Shader.globals["_RalraniaBustDarken"]);

        game.PlayLine(Line("612781639", "In my coat"), () => { });
        Assert.Equal("AvaCoat(Clone)", ((RalraniaCharacterPoseSlot)Get(bust, "rightMedium")).current.name);
    }

    // Busts listed for preloading wait for the chapter's instance, load once each, and only missing ones are reported.
    [Fact]
    public void BustsPreloadOnceTheChapterRuns()
    {
        Episodes(2);
        JsonUtility.FromJsonOverwrite("{\"bustsToLoad\":[{\"character\":\"612781639\"},{\"character\":\"612781639\"},{\"character\":\"612781639\",\"costume\":\"coat\"},{\"character\":\"9\"}]}",
            new GameObject("Preload").AddComponent<PreloadBust>());
        Engine.Step(3);
        Boot(null);
        Engine.Run(3f);
        Assert.DoesNotContain(_log, l => l.Contains("proxy"));
        var shots = (Dictionary<string, RalraniaShot>)Get(RalraniaGameInstance.current.shotManager, "_loadedShots");
        var busts = (Dictionary<string, Animator>)Get(shots["527758623"], "_characterBusts");
        Assert.Equal(new[] { "612781639___", "612781639___coat" }, busts.Keys);
        Assert.Equal(new[] { "Error: Could not find bust '9' with costume ID '" }, _log.Where(l => l.Contains("Could not find bust")));
    }

    // The mouth opens with the level of the voice playing beside it and closes in silence.
    [Fact]
    public void TalkingMouthFollowsTheVoiceLevel()
    {
        var clip = AudioClip.Create("Voice", 1f);
        clip.SetData(Enumerable.Repeat(1f, clip.samples).ToArray(), 0);
        var mouth = new GameObject("Mouth", typeof(AudioSource), typeof(TalkingMouth));
        var voice = mouth.GetComponent<AudioSource>();
        voice.clip = clip;
        voice.Play();
        Engine.Run(0.5f);
        var animator = mouth.GetComponent<Animator>();
        Assert.InRange(animator.GetFloat("MouthOpen"), 0.45f, 0.5f);
        Engine.Run(1f);
        Assert.InRange(animator.GetFloat("MouthOpen"), 0.1f, 0.15f);
    }
}
