using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using com.adjust.sdk;
using Facebook.Unity;
using PlayFab;
using PlayFab.ClientModels;
using Ralrania;
using Ralrania.AmazonInterface;
using Ralrania.PlayFabInterface;
using Ralrania.Purchasing;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VelveZo.AssetBundleManagement;
using VelveZo.Core.GameInstancing;
using VelveZo.InAppPurchases;
using VelveZo.Save;
using Xunit;

/// <summary>
/// Tickets, store and outside services: PlayFab, in-app purchases, ads, analytics, S3 location.
/// </summary>
public class StoreTests : EngineTest
{
    const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    readonly List<string> _log = new List<string>();

    public StoreTests()
    {
        Application.logMessageReceived += (text, stack, type) => _log.Add(text);
        FB.Reset();
        Adjust.Reset();
        IronSource.Calls.Clear();
    }

    static RalraniaGameController Controller => (RalraniaGameController)GameManager.main.gameController;

    // Starts the game as the player does (to the main menu, or without a save into the first
    // chapter) and runs until PlayFab has signed in and the store has its products.
    static RalraniaGameController Boot(bool withSave = true)
    {
        if (withSave) new FileSystemSaveAsyncInterface("gamesave").SaveAsync(new RalraniaMainSaveData(), ok => Assert.True(ok));
        Player.Start();
        Assert.True(Engine.RunUntil(() => GameManager.main != null && Controller != null && Controller.playFabManager.economy != null, 10));
        Engine.Step(2);
        return Controller;
    }

    static void Set(object target, string field, object value)
    {
        for (var t = target.GetType(); t != null; t = t.BaseType)
            if (t.GetField(field, All | BindingFlags.DeclaredOnly) is FieldInfo f) { f.SetValue(target, value); return; }
        throw new ArgumentException(field);
    }

    // T on a new object (a prefab asset if asked) with each empty serialized reference filled as
    // its scene fills it: a child holding that component; fields named "...Prefab" hold prefabs.
    static T Build<T>(bool prefab = false) where T : Component
    {
        T made = null;
        Engine.Build(() => made = (T)Build(typeof(T), typeof(T).Name, null, prefab));
        return made;
    }

    static Component Build(Type type, string name, Transform parent, bool prefab)
    {
        var go = prefab ? Engine.NewPrefab(name) : new GameObject(name);
        go.AddComponent<RectTransform>();
        if (parent != null) go.transform.SetParent(parent, false);
        var made = typeof(Transform).IsAssignableFrom(type) ? go.transform : go.GetComponent(type) ?? go.AddComponent(type);
        for (var t = type; t != typeof(MonoBehaviour) && t != typeof(Component) && t != typeof(Transform); t = t.BaseType)
            foreach (var f in t.GetFields(All | BindingFlags.DeclaredOnly))
            {
                if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null || f.GetValue(made) is UnityEngine.Object o && o != null) continue;
                bool isPrefab = f.Name.EndsWith("Prefab");
                if (f.FieldType == typeof(GameObject)) f.SetValue(made, Build(typeof(Transform), f.Name, go.transform, prefab).gameObject);
                else if (typeof(Component).IsAssignableFrom(f.FieldType))
                    f.SetValue(made, Build(f.FieldType, f.Name, isPrefab ? null : go.transform, prefab || isPrefab));
            }
        return made;
    }

    static T Make<T>(string name, Transform parent = null) where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent, false);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    static void Click(Component button) =>
        ExecuteEvents.Execute(button.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);

    // The "ConnectionError" scene as the game ships it: its screen with a retry button and a message box.
    static List<ConnectionError> ConnectionErrorScene()
    {
        var loaded = new List<ConnectionError>();
        Engine.RegisterScene("ConnectionError", scene =>
        {
            var screen = new GameObject("Connection Error").AddComponent<ConnectionError>();
            screen.Window = Make<RectTransform>("Window", screen.transform);
            screen.RetryButton = Make<Button>("Retry", screen.Window);
            Make<Text>("Label", screen.RetryButton.transform);
            screen.ErrorMessageBox = Make<RectTransform>("Message Box", screen.Window);
            screen.ErrorMessageText = Make<Text>("Message", screen.ErrorMessageBox);
            loaded.Add(screen);
        });
        return loaded;
    }

    // Job 12: where bundles live, from the account's bucket and its region's real endpoint.
    [Fact]
    public void S3UrlComesFromBucketAndRegion()
    {
        var account = new AmazonS3AccountInformation();
        JsonUtility.FromJsonOverwrite("{\"_bucketName\":\"Deploy\",\"_regionEndpoint\":\"EUWest1\"}", account);
        Assert.Equal("eu-west-1", account.regionEndpoint.SystemName);

        string old = Environment.GetEnvironmentVariable("S3_ROOT_URL");
        try
        {
            Environment.SetEnvironmentVariable("S3_ROOT_URL", null);
            Assert.Equal("https://s3-eu-west-1.amazonaws.com/examplestudio.examplegame.deploy-us-west-1/", account.bucketEnum.ToUrl(account.regionEndpoint.SystemName));
            Environment.SetEnvironmentVariable("S3_ROOT_URL", "http://localhost:8000/{0}/");
            Assert.Equal("http://localhost:8000/eu-west-1/examplestudio.examplegame.deploy-us-west-1/", account.bucketEnum.ToUrl(account.regionEndpoint.SystemName));
        }
        finally { Environment.SetEnvironmentVariable("S3_ROOT_URL", old); }

        account.continentCode = "OC";
        Assert.Equal("examplestudio.examplegame.deploy-ap-southeast-2", account.GetBucketNameUsingAutomaticRegionDetection());
        Assert.Equal("examplestudio.examplegame.dev4", BucketEnum.Kevin.ToBucketName());
    }

    // The shipped catalogue registers its products with the store, which lists them once initialised.
    [Fact]
    public void CatalogueProductsAreListedByTheStore()
    {
        var manager = new PurchasingManager(Resources.Load<ProductDatabase>("RalraniaProductDatabase"));
        Assert.Null(manager.GetAllProductInfo());
        Engine.Step(2);
        var info = manager.GetAllProductInfo();
        Assert.Equal(new[] { "tickets2", "tickets5", "seasonOnePass" }, info.Select(i => i.productID));
        Assert.Equal("$0.99", info[0].productMetadata.localizedPriceString);
    }

    // Job 10: errors load the connection error screen once; it waits for the network, then retries.
    [Fact]
    public void ConnectionErrorScreenWaitsForNetworkAndRetries()
    {
        var loaded = ConnectionErrorScene();
        bool reloaded = false;
        Engine.BuildScenes = new List<string> { "GameManager" };
        Engine.RegisterScene("GameManager", scene => reloaded = true);

        ConnectionError.Show("PlayFab Error");
        ConnectionError.Show("IronSource Error");
        Engine.InternetReachability = NetworkReachability.NotReachable;
        Engine.Step(2);
        var screen = Assert.Single(loaded);
        var retry = screen.RetryButton.GetComponentInChildren<Text>();
        Assert.Equal("PlayFab Error\nIronSource Error", screen.ErrorMessageText.text);
        Assert.Equal("Waiting For Connection...", retry.text);
        Assert.False(screen.RetryButton.interactable);

        Engine.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Engine.Step();
        Assert.Equal("Continue", retry.text);
        Click(screen.RetryButton);
        Engine.Step(2);
        Assert.True(reloaded);

        ConnectionError.Show();
        Engine.Step(2);
        Assert.Equal(2, loaded.Count);
        Assert.False(loaded[1].ErrorMessageBox.gameObject.activeSelf);
    }

    // Job 10: the yes/no popup runs exactly one of its callbacks, once.
    [Theory]
    [InlineData("Yes", "yes")]
    [InlineData("No", "no")]
    public void ConfirmationPopupRunsOneAnswer(string press, string expected)
    {
        var stack = new GameObject("Menu").AddComponent<UIOverlayMenuStack>();
        var answers = new List<string>();
        UIConfirmationOverlay popup = null;
        Engine.Build(() =>
        {
            popup = Make<UIConfirmationOverlay>("Confirmation");
            popup.Scrim = Make<Image>("Scrim", popup.transform);
            popup.ScrimButton = popup.Scrim.gameObject.AddComponent<Button>();
            popup.Window = Make<RectTransform>("Window", popup.transform);
            popup.CloseButton = Make<Button>("Close", popup.Window);
            popup.YesButton = Make<Button>("Yes", popup.Window);
            popup.NoButton = Make<Button>("No", popup.Window);
            popup.TitleText = Make<Text>("Title", popup.Window);
            popup.MessageText = Make<Text>("Message", popup.Window);
        });
        popup.Init("Quit chapter?", "Progress is kept.", () => answers.Add("yes"), () => answers.Add("no"));
        stack.PushOverlayMenu(popup);
        Assert.Equal("QUIT CHAPTER?", popup.TitleText.text);
        Engine.Run(0.2f);

        Click(press == "Yes" ? popup.YesButton : popup.NoButton);
        Engine.Run(0.5f);
        Assert.Equal(new[] { expected }, answers);
        Assert.True(popup == null);
    }

    // Job 10: the modal message screen takes over input, ignores the first second, and closes
    // only when its callback agrees.
    [Fact]
    public void MessageScreenClosesWhenItsCallbackAgrees()
    {
        var before = new GameObject("Events").AddComponent<EventSystem>();
        EventSystem.current = before;
        var prefab = Engine.NewPrefab("Message Screen");
        prefab.AddComponent<EventSystem>();
        prefab.AddComponent<CanvasGroup>();
        prefab.AddComponent<UIGroup>();
        var template = prefab.AddComponent<MessageScreen>();
        foreach (var field in new[] { "headerText", "messageText", "yesText", "noText" })
            typeof(MessageScreen).GetField(field).SetValue(template, Make<Text>(field, prefab.transform));

        int yes = 0, no = 0;
        var screen = MessageScreen.ShowYesNoScreen(template, "Delete save?", "This cannot be undone.", "Delete", "Keep",
            () => ++yes > 1, () => { no++; return true; });
        Assert.Equal("Keep", screen.noText.text);
        Assert.Same(screen.GetComponent<EventSystem>(), EventSystem.current);
        screen.TriggerYes();
        Assert.Equal(0, yes);

        Engine.Run(1.1f);
        screen.TriggerYes();
        Engine.Run(1.1f);
        Assert.Equal(1, yes);
        Assert.True(screen != null);
        screen.TriggerNo();
        Assert.Same(before, EventSystem.current);
        Engine.Run(1.1f);
        Assert.Equal(1, no);
        Assert.True(screen == null);

        var ok = MessageScreen.ShowOKScreen(template, "Saved", "Your game was saved.", "OK", null);
        Assert.Equal("OK", ok.yesText.text);
    }

    // Job 10: the spinner pops in after its delay, once however often it is asked; the loading
    // bar shows progress and reports a lost network.
    [Fact]
    public void LoadingSpinnerAndBar()
    {
        var spinner = new GameObject("Spinner").AddComponent<UILoadingSpinner>();
        spinner.AppearDelay = 0.5f;
        spinner.Show();
        Engine.Run(0.4f);
        spinner.Show();
        Assert.Equal(Vector3.zero, spinner.transform.localScale);
        Engine.Run(0.5f);
        Assert.Equal(Vector3.one, spinner.transform.localScale);
        spinner.Hide();
        Assert.Equal(Vector3.zero, spinner.transform.localScale);

        var loaded = ConnectionErrorScene();
        var bar = Make<Slider>("Loading Bar").gameObject.AddComponent<UILoadingBar>();
        bar.SetProgress(0.25f);
        Assert.Equal(0.25f, bar.GetComponent<Slider>().value);
        Engine.InternetReachability = NetworkReachability.NotReachable;
        Engine.Step(3);
        Assert.Single(loaded);
    }

    // Job 13: the network watch shows the connection error when the network goes and reports its
    // return; a memory warning reaches its listeners.
    [Fact]
    public void NetworkWatchAndMemoryWarnings()
    {
        var loaded = ConnectionErrorScene();
        var watch = new GameObject("Network").AddComponent<RalraniaNetworkController>();
        int resumed = 0;
        watch.OnNetworkConnectionResumed += () => resumed++;
        Engine.Step();
        Assert.Empty(loaded);
        Engine.InternetReachability = NetworkReachability.NotReachable;
        Engine.Step(2);
        Assert.Single(loaded);
        Engine.InternetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
        Engine.Step();
        Assert.Equal(1, resumed);

        var memory = new MemoryManager();
        int warnings = 0;
        memory.OnReceivedMemoryWarning += () => warnings++;
        memory.ReceivedMemoryWarning("low memory");
        Assert.Equal(1, warnings);
    }

    static T Field<T>(object target, string field) => (T)target.GetType().GetField(field, All).GetValue(target);

    // The store as a menu opens it: a copy of its prefab pushed on the menu's overlay stack.
    static UIStoreOverlay OpenStore()
    {
        var store = UnityEngine.Object.Instantiate(Build<UIStoreOverlay>(prefab: true));
        new GameObject("Menu").AddComponent<UIOverlayMenuStack>().PushOverlayMenu(store);
        Engine.Run(0.5f);
        return store;
    }

    static UIStoreItem Item(UIStoreOverlay store, string productID) =>
        store.StoreItemParent.GetComponentsInChildren<UIStoreItem>().Single(i => i.name == "Store Item " + productID);

    // Job 1: the game signs in to PlayFab as it starts; what waited on the sign-in runs after it.
    [Fact]
    public void PlayFabSignsInAndReleasesWhatWaitsOnIt()
    {
        Player.Start();
        Assert.True(Engine.RunUntil(() => PlayFabServerStandIn.Requests.Count > 0, 10));
        var login = Assert.IsType<LoginWithAndroidDeviceIDRequest>(PlayFabServerStandIn.Requests[0]);
        Assert.Equal(("YOUR_PLAYFAB_TITLE_ID", true, SystemInfo.deviceUniqueIdentifier), (login.TitleId, login.CreateAccount, login.AndroidDeviceId));
        bool ready = false;
        Controller.playFabManager.IsInitialized(() => ready = true);
        Assert.False(ready);

        Engine.Step(2);
        Assert.True(ready);
        Assert.True(Controller.playFabManager.IsLoggedIn());
        Assert.NotNull(Controller.playFabManager.economy);
    }

    // Job 1: a failed sign-in reaches OnError, which shows the connection error screen.
    [Fact]
    public void PlayFabSignInErrorShowsTheConnectionError()
    {
        var loaded = ConnectionErrorScene();
        PlayFabServerStandIn.FailNextLogin("The service is down");
        Player.Start();
        Assert.True(Engine.RunUntil(() => loaded.Count > 0, 10));
        Engine.Step();
        Assert.Equal("PlayFab Error", loaded[0].ErrorMessageText.text);
        Assert.Null(Controller.playFabManager.economy);
    }

    // Job 1: a resume after a failed sign-in signs in anew; the new sign-in's errors show on the connection error
    // screen, and events go to PlayFab once it succeeds.
    [Fact]
    public void AResumeSignsInAgainWithErrorsShownAndEventsSent()
    {
        var loaded = ConnectionErrorScene();
        PlayFabServerStandIn.FailNextLogin("The service is down");
        Player.Start();
        Assert.True(Engine.RunUntil(() => loaded.Count > 0, 10));
        PlayFabServerStandIn.FailNextLogin("The service is still down");
        Engine.SendFocus(true);
        Engine.Step(3);
        Assert.Equal("PlayFab Error\nPlayFab Error", loaded[0].ErrorMessageText.text);

        Engine.SendFocus(true);
        Engine.Step(3);
        Controller.appEventLogger.LogEvent("open_store", new Dictionary<string, object>());
        Engine.Step(3);
        Assert.Contains(PlayFabServerStandIn.Events, e => e.EventName == "open_store");
    }

    // Job 1: Clear Data reloads a signed-in game; the new controller signs in again, so the first
    // chapter loads and the counter shows the balance.
    [Fact]
    public void AfterClearDataTheReloadedGameSignsInAgain()
    {
        var controller = Boot();
        PlayFabServerStandIn.SetBalance("TK", 2);
        var menu = Build<RalraniaMainMenu>();
        Click(menu.SettingsButton);
        Engine.Run(0.3f);
        UnityEngine.Object.FindObjectOfType<UISettingsOverlay>().ClearSavedData();
        Engine.Run(0.3f);
        Click(UnityEngine.Object.FindObjectOfType<UIConfirmationOverlay>().YesButton);
        Assert.True(Engine.RunUntil(() => _log.Contains("Loading asset bundle scene Chapter1 completed!"), 10), string.Join("\n", _log));
        Assert.NotSame(controller, Controller);
        Assert.Equal(2, PlayFabServerStandIn.Requests.OfType<LoginWithAndroidDeviceIDRequest>().Count());

        var counter = Build<UITicketCounter>();
        Engine.Run(0.5f);
        Assert.Equal("2", Field<Text>(counter, "_ticketCountText").text);
    }

    // Job 2: the ticket counter shows the balance PlayFab holds, plays the spend animation on a
    // drop, and shows the pass text to a pass holder.
    [Fact]
    public void TicketCounterShowsTheBalance()
    {
        Boot();
        PlayFabServerStandIn.SetBalance("TK", 3);
        var counter = Build<UITicketCounter>();
        Set(counter, "_seasonPassDisplayText", "SEASON PASS");
        var count = (Text)typeof(UITicketCounter).GetField("_ticketCountText", All).GetValue(counter);
        Assert.Equal(Vector3.zero, counter.transform.localScale);
        Engine.Run(0.5f);
        Assert.Equal("3", count.text);
        Assert.Equal(Vector3.one, counter.transform.localScale);

        PlayFabServerStandIn.SetBalance("TK", 1);
        counter.UpdateTicketCounter();
        Engine.Step(4);
        Assert.Equal("1", count.text);
        Assert.Equal(1, counter.GetComponentInChildren<Animation>().playCount);

        PlayFabServerStandIn.SetBalance("S1", 1);
        counter.UpdateTicketCounter();
        Engine.Step(4);
        Assert.Equal("SEASON PASS", count.text);
    }

    // Job 3: the time to the next free ticket, as the store words it and as the empty counter
    // counts it down (asking again once it has passed).
    [Fact]
    public void NextFreeTicketIsShownAndCountedDown()
    {
        PlayFabServerStandIn.RechargeSeconds = 6000;
        Boot();
        var store = OpenStore();
        Engine.Run(0.5f);
        Assert.Equal("Next free ticket in 1 hour, 39 minutes", store.FreeTicketText.text);
        Assert.Equal("45 seconds ", UIStoreOverlay.ToReadableString(TimeSpan.FromSeconds(45)));
        Assert.Equal("1 minute, 30 seconds ", UIStoreOverlay.ToReadableString(TimeSpan.FromSeconds(90)));

        // The counter counts down to a deadline on the device clock; once it passes it asks again.
        PlayFabServerStandIn.RechargeSeconds = 1;
        var counter = Build<UITicketCounter>();
        var timer = Field<Text>(counter, "_timerText");
        Engine.Run(4);
        Assert.False(timer.gameObject.activeSelf);
        Assert.Equal("0", Field<Text>(counter, "_ticketCountText").text);
        Engine.Run(2);
        Assert.True(timer.gameObject.activeSelf);
        Assert.Equal("00:00", timer.text);
        System.Threading.Thread.Sleep(1100);
        Engine.Step(4);
        Assert.True(timer.gameObject.activeSelf);
    }

    // Jobs 9 and 4: the store lists the catalogue with the store's prices; a purchase the store
    // does not pay shows the error and adds nothing.
    [Fact]
    public void StoreListsTheCatalogueAndAnUnpaidPurchaseShowsTheError()
    {
        StoreStandIn.Prices["tickets5"] = 1.99m;
        Boot();
        var store = OpenStore();
        Assert.Equal(new[] { "Store Item tickets2", "Store Item tickets5", "Store Item seasonOnePass" },
            store.StoreItemParent.GetComponentsInChildren<UIStoreItem>().Select(i => i.name));
        Assert.Equal("$1.99", Field<Text>(Item(store, "tickets5"), "_productPrice").text);
        Assert.Equal("OUT OF TICKETS", store.TitleText.text);
        Assert.Equal(Vector3.one, store.Window.localScale);

        Click(Field<Button>(Item(store, "tickets5"), "_buyButton"));
        Engine.Run(1);
        var purchase = UnityEngine.Object.FindObjectOfType<UIPurchaseOverlay>();
        Assert.Equal(new[] { "tickets5" }, StoreStandIn.Purchases);
        Assert.Equal(Vector3.one, purchase.ErrorWindow.localScale);
        Assert.Equal(0, PlayFabServerStandIn.GetBalance("TK"));
        Click(purchase.ErrorOkButton);
        Engine.Run(0.5f);
        Assert.True(purchase == null);
        Assert.True(store != null);
    }

    // Job 9: losing the connection with the store open closes it and takes it off the menu's
    // overlay stack, so once back online the counter's "+" opens a new store.
    [Fact]
    public void StoreClosedByALostConnectionOpensAgain()
    {
        ConnectionErrorScene();
        Boot();
        var menu = Build<RalraniaMainMenu>();
        var plus = Field<Button>(menu.TicketCounter, "_storeButton");
        Click(plus);
        Engine.Run(0.5f);
        var store = UnityEngine.Object.FindObjectOfType<UIStoreOverlay>();
        Engine.InternetReachability = NetworkReachability.NotReachable;
        Engine.Step(2);
        Assert.True(store == null);

        Engine.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Click(plus);
        Engine.Run(0.5f);
        store = UnityEngine.Object.FindObjectOfType<UIStoreOverlay>();
        Assert.True(store != null);
        Assert.Equal(3, store.StoreItemParent.GetComponentsInChildren<UIStoreItem>().Length);
        Assert.Equal(Vector3.one, store.Window.localScale);
    }

    // Job 4: a paid ticket pack is credited through PlayFab with ad-free, reported to analytics,
    // and the counter and store follow.
    [Fact]
    public void PaidTicketPackIsCreditedThroughPlayFab()
    {
        Boot();
        var counter = Build<UITicketCounter>();
        var store = OpenStore();
        StoreStandIn.PayPurchases = true;
        Click(Field<Button>(Item(store, "tickets5"), "_buyButton"));
        Engine.Run(1.5f);
        Assert.Equal(5, UnityEngine.Object.FindObjectsOfType<RectTransform>().Count(t => t.name.StartsWith("Flying Ticket")));
        Engine.Run(3);

        Assert.Equal((5, 1), (PlayFabServerStandIn.GetBalance("TK"), PlayFabServerStandIn.GetBalance("AD")));
        Assert.Equal("5", Field<Text>(counter, "_ticketCountText").text);
        Assert.True(store == null);
        var bought = Assert.Single(PlayFabServerStandIn.Events, e => e.EventName == "buy_ticket");
        Assert.Equal(5, bought.Body["num_tickets_bought"]);
        Assert.Equal(0.99f, Assert.Single(FB.LoggedEvents, e => e.Name == "fb_mobile_purchase").ValueToSum);
    }

    // Job 5: the season pass, once paid, is held on PlayFab and makes chapters free.
    [Fact]
    public void SeasonPassMakesChaptersFree()
    {
        var game = Boot();
        StoreStandIn.PayPurchases = true;
        var answers = new List<bool>();
        game.purchasingManager.BuyTickets(TicketCurrencyAmount.seasonOnePass, answers.Add);
        Engine.Run(1);
        Assert.Equal((1, 0, 1), (PlayFabServerStandIn.GetBalance("S1"), PlayFabServerStandIn.GetBalance("TK"), PlayFabServerStandIn.GetBalance("AD")));
        Assert.Equal(0, Assert.Single(PlayFabServerStandIn.Events, e => e.EventName == "buy_seasonpass").Body["season_index"]);

        game.playFabManager.economy.HasSeasonPass(Seasons.SeasonOne, answers.Add);
        game.purchasingManager.ConsumeTickets(2, answers.Add);
        Engine.Step(5);
        Assert.Equal(new[] { true, true, true }, answers);
        Assert.Empty(PlayFabServerStandIn.Requests.OfType<SubtractUserVirtualCurrencyRequest>());
    }

    // Job 6: starting a chapter spends its price when the balance covers it, and spends nothing
    // when it does not.
    [Fact]
    public void SpendingTicketsNeedsEnoughOfThem()
    {
        var game = Boot();
        PlayFabServerStandIn.SetBalance("TK", 3);
        var answers = new List<bool>();
        game.purchasingManager.ConsumeTickets(2, answers.Add);
        Engine.Step(5);
        game.purchasingManager.ConsumeTickets(2, answers.Add);
        Engine.Step(5);
        game.purchasingManager.ConsumeTickets(0, answers.Add);
        Assert.Equal(new[] { true, false, true }, answers);
        Assert.Equal(1, PlayFabServerStandIn.GetBalance("TK"));
        Assert.Single(PlayFabServerStandIn.Requests.OfType<SubtractUserVirtualCurrencyRequest>());
    }

    // Job 7: without ad-free, a chapter load (after the first ever) asks for a rewarded video; none
    // is available and the load goes on. Ad-free skips the ask.
    [Fact]
    public void WithoutAdFreeAChapterLoadAsksForAVideoAndGoesOn()
    {
        Boot(withSave: false);
        Assert.True(Engine.RunUntil(() => _log.Contains("No progression managers found in this scene!"), 10));
        Assert.DoesNotContain("isRewardedVideoAvailable()", IronSource.Calls);

        bool LoadChapter(string name)
        {
            Controller.mainRalraniaInstance.LoadScene(JsonUtility.FromJson<AssetBundleScene>("{\"_assetBundleName\":\"chapters\",\"_assetName\":\"" + name + "\"}"));
            return Engine.RunUntil(() => SceneManager.GetSceneByName(name).isLoaded && !SceneManager.GetSceneByName("Loading").isLoaded, 10);
        }
        Assert.True(LoadChapter("Chapter2"));
        Assert.Contains("isRewardedVideoAvailable()", IronSource.Calls);
        Assert.DoesNotContain(IronSource.Calls, c => c.StartsWith("showRewardedVideo"));

        PlayFabServerStandIn.SetBalance("AD", 1);
        IronSource.Calls.Clear();
        Assert.True(LoadChapter("Chapter3"));
        Assert.Empty(IronSource.Calls);
    }

    // Job 8: an event goes to PlayFab as sent and to Facebook without its empty values; Adjust's
    // attribution is read as a dictionary.
    [Fact]
    public void EventsGoToPlayFabAndFacebook()
    {
        var game = Boot();
        Adjust.Attribution = new AdjustAttribution { network = "Organic", campaign = "Launch" };
        var payload = game.adjustManager.GetAttributionAsDictionary();
        Assert.Equal(("Organic", "Launch"), (payload["adjust_network"], payload["adjust_campaign"]));
        Adjust.Attribution = null;
        Assert.Equal("[empty]", game.adjustManager.GetAttributionAsDictionary()["adjust_info"]);

        payload["chapter"] = "The Well";
        game.appEventLogger.LogEvent("use_ticket", payload);
        Engine.Step(2);
        var sent = Assert.Single(PlayFabServerStandIn.Events, e => e.EventName == "use_ticket");
        Assert.Equal("The Well", sent.Body["chapter"]);
        Assert.True(sent.Body.ContainsKey("adjust_adid"));
        var logged = Assert.Single(FB.LoggedEvents, e => e.Name == "use_ticket");
        Assert.Equal("The Well", logged.Payload["chapter"]);
        Assert.False(logged.Payload.ContainsKey("adjust_adid"));
    }

    // Job 11: a coming-soon banner limited to some countries shows only where PlayFab places the
    // player; an unlimited one shows everywhere.
    [Fact]
    public void ComingSoonBannersFollowTheCountryCode()
    {
        Boot();
        PlayFabServerStandIn.SetUserData("CountryCode", "us");
        UIComingSoonBanner Banner(string allowed)
        {
            var banner = Build<UIComingSoonBanner>();
            banner.Init(JsonUtility.FromJson<RalraniaComingSoonBanner>("{\"_banner\":{\"_assetBundleName\":\"chapterart\",\"_assetName\":\"Chapter2Header\"},"
                + "\"_title\":\"Coming soon\",\"_height\":300,\"_allowedCountryCodes\":[" + allowed + "]}"));
            return banner;
        }
        var everywhere = Banner("");
        var us = Banner("\"us\"");
        var france = Banner("\"FR\"");
        Assert.False(us.gameObject.activeSelf);
        Engine.Run(1);

        Assert.True(everywhere.gameObject.activeSelf);
        Assert.True(us.gameObject.activeSelf);
        Assert.False(france.gameObject.activeSelf);
        Assert.Equal((2f, 300f), (us.BannerAspectRatioFitter.aspectRatio, us.Layout.preferredHeight));
        Assert.True(us.Banner.gameObject.activeSelf);
        Assert.False(us.URLButton.enabled);
    }

    // Job 11: with no country or continent code stored, PlayFab is asked once and answers null: a limited banner stays hidden.
    [Fact]
    public void WithNoCodeStoredPlayFabIsAskedOnceAndALimitedBannerStaysHidden()
    {
        var game = Boot();
        var banner = Build<UIComingSoonBanner>();
        banner.Init(JsonUtility.FromJson<RalraniaComingSoonBanner>("{\"_banner\":{\"_assetBundleName\":\"chapterart\",\"_assetName\":\"Chapter2Header\"},"
            + "\"_title\":\"Coming soon\",\"_height\":300,\"_allowedCountryCodes\":[\"us\"]}"));
        var continents = new List<string>();
        game.playFabManager.GetContinentCode(continents.Add);
        Engine.Run(1);

        Assert.Equal(2, PlayFabServerStandIn.Requests.OfType<GetUserDataRequest>().Count());
        Assert.Equal(new string[] { null }, continents);
        Assert.False(banner.gameObject.activeSelf);
        Assert.DoesNotContain(_log, l => l.Contains("NullReferenceException"));
    }

    // SeasonOne and S1 are one season: clearing every season pass clears it once and answers once.
    [Fact]
    public void ClearingSeasonPassesTakesTheOneSeasonOnce()
    {
        var game = Boot();
        var loaded = ConnectionErrorScene();
        PlayFabServerStandIn.SetBalance("S1", 1);
        var answers = new List<bool>();
        game.playFabManager.economy.ForcefullyRemoveAllSeasonPassCurrencies(answers.Add);
        Engine.Step(5);
        Assert.Equal(new[] { true }, answers);
        Assert.Equal(0, PlayFabServerStandIn.GetBalance("S1"));
        Assert.Empty(loaded);
    }
}
