using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Ralrania;
using Ralrania.AmazonInterface;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VelveZo.InAppPurchases;
using Xunit;

/// <summary>
/// Tickets, store and outside services: PlayFab, in-app purchases, ads, analytics, S3 location.
/// </summary>
public class StoreTests : EngineTest
{
    public StoreTests() { ConnectionError.Reset(); }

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
}
