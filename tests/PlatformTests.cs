/*
 * Drives each platform's session manager, local users, friends, avatars and save interfaces
 * through the same public calls, one frame at a time. Answers arrive through callbacks during the
 * manager's Update or engine steps, so each test pumps frames until its answer list is complete
 * before asserting. Exceptions logged by the engine are collected and must stay empty, which
 * catches a failure inside a callback even when the callback still answers. The primary user is
 * read from private session state by reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using VelveZo.Core.GameInstancing;
using VelveZo.Core.GameInstancing.Android;
using VelveZo.Core.GameInstancing.Galaxy;
using VelveZo.Core.GameInstancing.iOS;
using VelveZo.Core.GameInstancing.PlayStation4;
using VelveZo.Core.GameInstancing.Steam;
using VelveZo.Core.GameInstancing.XboxOne;
using VelveZo.Save;
using Xunit;

public class PlatformTests : EngineTest
{
    /// <summary>
    /// Filled by the handler added in the constructor. xUnit builds a new instance for each test,
    /// so each test checks its own list.
    /// </summary>
    readonly List<string> _exceptions = new List<string>();

    public PlatformTests()
    {
        Application.logMessageReceived += (text, trace, type) => { if (type == LogType.Exception) _exceptions.Add(text); };
    }

    static IGameSessionManager NewManager(string platform)
    {
        // Any other name, including "XboxOne", gets the Xbox One manager. Galaxy and Android have
        // no manager here and are built directly by the tests that use them.
        switch (platform)
        {
            case "Steam": return new SteamGameSessionManager();
            case "iOS": return new iOSGameSessionManager();
            case "PlayStation4": return new PlayStation4GameSessionManager();
            default: return new XboxOneGameSessionManager();
        }
    }

    // Steps frames as GameManager does, calling the manager's Update first in each, until done.
    static void Pump(IGameSessionManager manager, Func<bool> done)
    {
        int frames = 0;
        // The do-while always runs at least one frame, even when done is already true. The cap is
        // 30 frames, after which the assertion fails.
        do { if (manager != null) manager.Update(); Engine.Step(); }
        while (!done() && ++frames < 30);
        Assert.True(done());
    }

    static IGameSessionManager Initialised(string platform)
    {
        IGameSessionManager manager = NewManager(platform);
        // Counting calls instead of setting a flag lets the check below prove the callback fired
        // exactly once.
        int ready = 0;
        manager.Init(() => ready++);
        Pump(manager, () => ready > 0);
        Assert.Equal(1, ready);
        return manager;
    }

    static GameLocalUser PrimaryUser(IGameSessionManager manager)
    {
        // Reflection needs the manager's direct base class to declare _currentSession. Before a
        // session exists the result is null, which makes Pump keep stepping.
        object session = manager.GetType().BaseType.GetField("_currentSession", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);
        return session == null ? null : (GameLocalUser)session.GetType().GetProperty("primaryUser").GetValue(session);
    }

    static IGameSessionManager InSession(string platform)
    {
        IGameSessionManager manager = Initialised(platform);
        var game = new GameInstance();
        manager.BeginSession(game);
        // The primary user appears only after some frames. BeginSession also makes the game both
        // the manager's currentInstance and the static GameInstance.current.
        Pump(manager, () => PrimaryUser(manager) != null);
        Assert.Same(game, manager.currentInstance);
        Assert.Same(game, GameInstance.current);
        return manager;
    }

    [Theory]
    [InlineData("Steam")]
    [InlineData("iOS")]
    [InlineData("PlayStation4")]
    [InlineData("XboxOne")]
    public void SessionManagerInitialisesAndBeginsASessionForItsLocalUser(string platform)
    {
        IGameSessionManager manager = InSession(platform);
        Assert.Equal("LocalPlayer", PrimaryUser(manager).userName);
        manager.EndSession();
        // Pumping with a condition that is always true runs exactly one frame. That lets
        // EndSession's work run, so any exception it throws is logged before the check.
        Pump(manager, () => true);
        Assert.Empty(_exceptions);
    }

    [Fact]
    public void ASessionBegunWithoutAPrimaryUserAddsAndFindsUsers()
    {
        // As the Android manager begins it.
        var session = new AndroidGameSession(new GameInstance(), null);
        var user = new AndroidGameUser(Steamworks.SteamUser.GetSteamID());
        session.AddUser(user);
        Assert.True(session.IsUserLoggedIn(user));
        // The session was created with a null primary user, so an added user counts as logged in
        // but not as primary.
        Assert.False(session.isPrimaryUserLoggedIn);
    }

    [Theory]
    [InlineData("Steam", "76561197960287930", "LocalPlayer")]
    [InlineData("Galaxy", "76561197960287930", "LocalPlayer")]
    [InlineData("Android", "76561197960287930", "LocalPlayer")]
    [InlineData("iOS", "76561197960287930", "LocalPlayer")]
    [InlineData("PlayStation4", "20017429960312", "Local Player")]
    [InlineData("XboxOne", "2533274800000001", "Local Player")]
    public void LocalUserHasIdentityFriendsAndAvatar(string platform, string id, string realName)
    {
        // The same two friends are registered with every platform's friend source, so each user
        // must list them in this order with these ids and names.
        var friends = new[] { (id: 1001UL, name: "Ana"), (id: 1002UL, name: "Ben") };
        foreach (var f in friends)
        {
            Steamworks.StandIn.Friends.Add(f);
            Sony.NP.StandIn.FriendList.Add(new Sony.NP.Friends.Friend { npAccountId = f.id, onlineID = f.name });
            Users.StandIn.Friends.Add(new VelveZo.Core.GameInstancing.XboxOne.Friends.Friend { XboxUserId = f.id.ToString(), Gamertag = f.name });
        }
        Steamworks.StandIn.AvatarRGBA[0] = 1; // the top row's first pixel
        IGameSessionManager manager = null;
        GameLocalUser user;
        // Galaxy and Android users are made directly, so manager stays null and Pump only steps
        // the engine.
        if (platform == "Galaxy")
            user = new GalaxyGameUser(Steamworks.SteamUser.GetSteamID());
        else if (platform == "Android")
            user = new AndroidGameUser(Steamworks.SteamUser.GetSteamID());
        else
            user = PrimaryUser(manager = InSession(platform));

        Assert.Equal("LocalPlayer", user.userName);
        Assert.Equal(id, user.id);
        Assert.Equal(realName, user.realName);
        Assert.True(user.authenticated);
        Assert.False(user.underage);

        var answers = new List<string>();
        user.LoadFriends(ok => answers.Add("friends " + ok));
        user.LoadUserImageAsync(ok => answers.Add("image " + ok));
        Pump(manager, () => answers.Count == 2);
        // Sorting makes the check independent of which callback answers first.
        Assert.Equal(new[] { "friends True", "image True" }, answers.OrderBy(a => a));
        Assert.Equal(friends.Select(f => f.id + " " + f.name), user.friends.Select(f => f.id + " " + f.userName));
        Assert.Equal(64, user.image.width);
        // The avatar is 64 pixels wide with 4 bytes per pixel. The source's first pixel should
        // land at 63 * 64 * 4 = 16128, the first byte of row 63, the texture's last row.
        if (platform != "PlayStation4" && platform != "XboxOne") // Steam's rows top-down, the texture's bottom-up
            Assert.Equal(1, user.image.rawData[63 * 64 * 4]);
        Assert.Empty(_exceptions);
    }

    [Theory]
    [InlineData("Steam")]
    [InlineData("Android")]
    [InlineData("iOS")]
    [InlineData("PlayStation4")]
    [InlineData("XboxOne")]
    public void SaveInterfaceSavesLoadsBackAndDeletes(string platform)
    {
        // The Android interface is built without a manager, so Pump only steps the engine for it.
        IGameSessionManager manager = platform == "Android" ? null : Initialised(platform);
        SaveAsyncInterface profile = manager == null
            ? new VelveZo.Save.Android.AndroidSaveAsyncInterface(null, "gamesave")
            : manager.CreateSaveInterface("gamesave");
        // Each platform must supply its own interface rather than falling back to the file-system
        // one.
        Assert.NotEqual(typeof(FileSystemSaveAsyncInterface), profile.GetType());

        var data = new RalraniaMainSaveData { containerName = "gamesave", currentEpisodeIndex = 1, currentChapterIndex = 4, environmentHint = "rain" };
        data.chaptersWherePromptWasSeen.Add(7);
        var answers = new List<string>();
        RalraniaMainSaveData loaded = null;
        LoadCallback<RalraniaMainSaveData> onLoad = (ok, d) => { answers.Add("load " + ok + " " + (d == null)); loaded = d; };

        profile.SaveAsync(data, ok => answers.Add("save " + ok));
        Pump(manager, () => answers.Count == 1);
        // Some file under the data path must record the type, which has no namespace, by its bare
        // name.
        Assert.Contains(Directory.GetFiles(dataPath, "*", SearchOption.AllDirectories),
            f => File.ReadAllText(f).Contains("\"__type\":\"RalraniaMainSaveData\""));
        profile.LoadAsync(onLoad);
        Pump(manager, () => answers.Count == 2);
        // Comparing JsonUtility output checks every serialized field, including the
        // chaptersWherePromptWasSeen list.
        Assert.Equal(JsonUtility.ToJson(data), JsonUtility.ToJson(loaded));
        profile.DeleteAsync(ok => answers.Add("delete " + ok));
        Pump(manager, () => answers.Count == 3);
        profile.LoadAsync(onLoad);
        Pump(manager, () => answers.Count == 4);
        // The extra frames give any late or repeated callback time to arrive. It would lengthen
        // answers and fail the exact comparison.
        Engine.Step(3);

        // "load False True" means that after the delete, the load fails and passes null.
        Assert.Equal(new[] { "save True", "load True False", "delete True", "load False True" }, answers);
        Assert.Empty(_exceptions);
    }

    [Fact]
    public void PlayStation4ProfilesAnswerOnlyTheirOwnRequests()
    {
        IGameSessionManager manager = Initialised("PlayStation4");
        SaveAsyncInterface main = manager.CreateSaveInterface("gamesave");
        // Both profiles share one manager. "currentplay" is never saved, so its load must fail
        // while the main profile's load still succeeds. An answer delivered to the wrong profile
        // would add an extra entry.
        SaveAsyncInterface temp = manager.CreateSaveInterface("currentplay");
        var answers = new List<string>();

        main.SaveAsync(new RalraniaMainSaveData(), ok => answers.Add("main save " + ok));
        Pump(manager, () => answers.Count == 1);
        temp.LoadAsync<RalraniaSaveData>((ok, d) => answers.Add("temp load " + ok));
        Pump(manager, () => answers.Count == 2);
        main.LoadAsync<RalraniaMainSaveData>((ok, d) => answers.Add("main load " + ok));
        Pump(manager, () => answers.Count == 3);
        Engine.Step(3);

        Assert.Equal(new[] { "main save True", "temp load False", "main load True" }, answers);
        Assert.Empty(_exceptions);
    }

    [Fact]
    public void PlayStation4SignInErrorBeforeASessionReachesTheUser()
    {
        IGameSessionManager manager = Initialised("PlayStation4");
        // Sign-in is turned off after initialisation but before any session. Authenticate must
        // then report false exactly once through its callback.
        Sony.NP.StandIn.SignedIn = false;
        var user = new PlayStation4GameUser(Sony.NP.StandIn.Profile);
        var answers = new List<bool>();

        user.Authenticate(ok => answers.Add(ok));
        Pump(manager, () => answers.Count > 0);

        Assert.Equal(new[] { false }, answers);
        Assert.Empty(_exceptions);
    }

    [Fact]
    public void XboxOneSignInAndOutBeforeASessionReachTheSessionsUser()
    {
        IGameSessionManager manager = Initialised("XboxOne");
        // The first signed-in user signs out and a second signs in before any session begins. Two
        // frames pass before BeginSession.
        Users.StandIn.SignOut(Users.StandIn.SignedIn[0]);
        Users.StandIn.SignIn(new Users.User { Id = 2, Index = 1, UID = "2533274800000002", OnlineID = "Second" });
        Engine.Step(2);

        manager.BeginSession(new GameInstance());

        // Nothing is pumped after BeginSession, so the newly signed-in user must already be the
        // primary user when it returns.
        Assert.Equal("Second", PrimaryUser(manager).userName);
        Assert.Empty(_exceptions);
    }
}
