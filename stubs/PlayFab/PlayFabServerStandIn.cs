// Stand-in for the PlayFab game server: one player's accounts, virtual currencies, user data and events kept in memory; answers wait for a later frame.
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    public static class PlayFabServerStandIn
    {
        public const int DefaultRechargeSeconds = 3600;
        static readonly string[] Currencies = { "TK", "AD", "S1" };

        /// <summary>Every request the game sent, in order.</summary>
        public static readonly List<object> Requests = new List<object>();
        /// <summary>Player events the server accepted.</summary>
        public static readonly List<WriteClientPlayerEventRequest> Events = new List<WriteClientPlayerEventRequest>();
        /// <summary>Seconds until the next "TK" recharge, as the inventory reports it.</summary>
        public static int RechargeSeconds = DefaultRechargeSeconds;

        internal static string SessionTicket;
        static readonly Dictionary<string, int> _balances = new Dictionary<string, int>();
        static readonly Dictionary<string, string> _userData = new Dictionary<string, string>();
        static readonly Dictionary<string, string> _accounts = new Dictionary<string, string>();
        static readonly Dictionary<string, PlayFabError> _failNext = new Dictionary<string, PlayFabError>();

        static PlayFabServerStandIn()
        {
            Reset();
            Engine.Resetting += Reset;
        }

        /// <summary>A fresh server: no accounts or session, all balances zero. Engine.Reset calls it too.</summary>
        public static void Reset()
        {
            Requests.Clear(); Events.Clear(); _userData.Clear(); _accounts.Clear(); _failNext.Clear();
            _balances.Clear();
            foreach (string currency in Currencies) _balances[currency] = 0;
            RechargeSeconds = DefaultRechargeSeconds;
            SessionTicket = null;
        }

        public static void SetBalance(string currency, int amount) { _balances[currency] = amount; }
        public static int GetBalance(string currency) { return _balances.TryGetValue(currency, out int amount) ? amount : 0; }
        public static void SetUserData(string key, string value) { _userData[key] = value; }

        /// <summary>The next login of any kind answers this error instead of signing in.</summary>
        public static void FailNextLogin(string message, PlayFabErrorCode code = PlayFabErrorCode.ServiceUnavailable) { FailNext("Login", message, code); }

        /// <summary>The next call of this API name (e.g. "GetUserInventory") answers this error.</summary>
        public static void FailNext(string api, string message, PlayFabErrorCode code = PlayFabErrorCode.ServiceUnavailable)
        {
            _failNext[api] = new PlayFabError("/Client/" + api, code, message);
        }

        internal static void Login(string api, object request, string accountKey, Action<LoginResult> ok, Action<PlayFabError> fail)
        {
            Call(api, request, ok, fail, () => {
                // Any account key not seen before gets a new account here, so a login never fails
                // with AccountNotFound, which PlayFab answers for a missing account when creating
                // one was not asked for.
                bool created = !_accounts.TryGetValue(accountKey, out string playFabId);
                if (created) _accounts[accountKey] = playFabId = (_accounts.Count + 1).ToString("X16");
                SessionTicket = playFabId + "-" + Guid.NewGuid().ToString("N");
                return new LoginResult { PlayFabId = playFabId, SessionTicket = SessionTicket, NewlyCreated = created };
            }, needsSession: false);
        }

        internal static void Call<T>(string api, object request, Action<T> ok, Action<PlayFabError> fail, Func<object> serve, bool needsSession = true)
        {
            Requests.Add(request);
            // As in the SDK, a call carries the session it was sent with: signing out later doesn't recall it.
            bool signedIn = SessionTicket != null;
            Engine.Later(() => {
                // Without a session this stub answers NotAuthenticated through the fail callback
                // on a later frame, while the PlayFab SDK throws a PlayFabException with this
                // message at the call itself.
                object answer = TakeFailure(api) ?? (needsSession && !signedIn
                    ? new PlayFabError("/Client/" + api, PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method")
                    : serve());
                if (answer is PlayFabError error) fail?.Invoke(error);
                else ok?.Invoke((T)answer);
            });
        }

        static PlayFabError TakeFailure(string api)
        {
            string key = _failNext.ContainsKey(api) ? api : api.StartsWith("Login") && _failNext.ContainsKey("Login") ? "Login" : null;
            if (key == null) return null;
            PlayFabError error = _failNext[key];
            _failNext.Remove(key);
            return error;
        }

        internal static object GetUserData(List<string> keys)
        {
            var data = new Dictionary<string, UserDataRecord>();
            foreach (var entry in _userData)
                if (keys == null || keys.Contains(entry.Key)) data[entry.Key] = new UserDataRecord { Value = entry.Value };
            return new GetUserDataResult { Data = data };
        }

        internal static object WriteEvent(WriteClientPlayerEventRequest request)
        {
            Events.Add(request);
            return new WriteEventResponse();
        }

        internal static object Modify(string api, string currency, int change)
        {
            int balance = GetBalance(currency);
            if (balance + change < 0)
                return new PlayFabError("/Client/" + api, PlayFabErrorCode.InsufficientFunds,
                    string.Format("Insufficient funds: {0} balance {1} is less than {2}", currency, balance, -change));
            _balances[currency] = balance + change;
            // Balance stays unset here, whereas PlayFab fills it with the new balance.
            return new ModifyUserVirtualCurrencyResult { VirtualCurrency = currency, BalanceChange = change };
        }

        internal static object GetInventory()
        {
            var recharge = new VirtualCurrencyRechargeTime { SecondsToRecharge = RechargeSeconds, RechargeTime = DateTime.UtcNow.AddSeconds(RechargeSeconds) };
            // SecondsToRecharge is the fixed RechargeSeconds on every call here rather than
            // counting down as on PlayFab, and Inventory is left unset.
            return new GetUserInventoryResult
            {
                VirtualCurrency = new Dictionary<string, int>(_balances),
                VirtualCurrencyRechargeTimes = new Dictionary<string, VirtualCurrencyRechargeTime> { { "TK", recharge } }
            };
        }

    }
}

// The game only imports this namespace.
namespace PlayFab.Json
{
    internal static class JsonNamespace { }
}
