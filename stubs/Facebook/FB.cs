// Stand-in for the Facebook SDK for Unity (Facebook.Unity): initialises at once, records app events and purchases in FB.LoggedEvents; nobody is ever logged in.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        bool Cancelled { get; }
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface IGraphResult : IResult { }
    public interface ILoginResult : IResult { }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; private set; }
        public string UserId { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }
    }

    public static class FB
    {
        /// <summary>One app event as the SDK received it.</summary>
        public class LoggedEvent
        {
            public string Name;
            public float? ValueToSum;
            public Dictionary<string, object> Payload;
        }

        /// <summary>Every app event sent (ActivateApp and LogPurchase log theirs as the SDK does), in order.</summary>
        public static readonly List<LoggedEvent> LoggedEvents = new List<LoggedEvent>();

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        /// <summary>Stand-in only: back to a fresh, uninitialised SDK with no events.</summary>
        public static void Reset()
        {
            IsInitialized = false;
            LoggedEvents.Clear();
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp() { LogAppEvent("fb_mobile_activate_app"); }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> payload = null)
        {
            LoggedEvents.Add(new LoggedEvent { Name = logEvent, ValueToSum = valueToSum, Payload = payload });
        }

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            var payload = parameters == null ? new Dictionary<string, object>() : new Dictionary<string, object>(parameters);
            payload["fb_currency"] = currency;
            LogAppEvent("fb_mobile_purchase", logPurchase, payload);
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            // Every login ends at once as cancelled, with no error and no access token set. The
            // real SDK shows a login dialog and can log the user in.
            callback?.Invoke(new Result(true, null));
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            // Every Graph request fails at once with this error, whatever the query, method or
            // form data. The real SDK sends the request to the Graph API.
            callback?.Invoke(new Result(false, "No user is logged in"));
        }

        private class Result : IGraphResult, ILoginResult
        {
            public bool Cancelled { get; }
            public string Error { get; }
            public IDictionary<string, object> ResultDictionary { get; } = new Dictionary<string, object>();

            public Result(bool cancelled, string error) { Cancelled = cancelled; Error = error; }
        }
    }
}
