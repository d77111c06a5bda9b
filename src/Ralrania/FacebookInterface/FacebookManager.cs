/*
 * Wraps the Facebook SDK's static FB calls. The constructor starts SDK initialization. Login with
 * a fixed set of read permissions caches the access token that the friend query needs, and app
 * events and purchases pass straight to the SDK. Results arrive through callbacks that log success
 * or failure, and hiding the game view pauses time.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

namespace Ralrania.FacebookInterface
{
    public class FacebookManager
    {
        #region Constructor

        public FacebookManager(InitDelegate initCallback = null)
        {
            // The caller's callback, if any, is combined with InitCallback and runs first; with
            // null, only InitCallback runs.
            FB.Init(initCallback += InitCallback, OnHideUnity);
        }

        #endregion

        #region Actions - Friend List

        protected void PrintFriendList()
        {
            // Does nothing until a login has stored a token.
            if (_accessToken != null)
            {
                FB.API(string.Format("{0}/friends", _accessToken.UserId), HttpMethod.GET, GetFriendListCallback);
            }
        }

        #endregion

        #region Callbacks

        private void GetFriendListCallback(IGraphResult result)
        {
            // A cancelled request or any error text counts as failure.
            if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
            {
                Debug.LogError(string.Format("{0} Request Error: {1}", _sDebugLog, result.Error));
            }
            else
            {
                Debug.Log("Request success!");
                // On success, the result's data entry is expected to be a list, and its count is
                // what gets logged.
                var friends = (List<object>)result.ResultDictionary["data"];
                var friendCount = friends.Count;

                Debug.Log(string.Format("{0} Found {1} friends", _sDebugLog, friendCount));
            }
        }

        #endregion

        private void InitCallback()
        {
            if (FB.IsInitialized)
            {
                Debug.Log(string.Format("{0} Facebook SDK initialized!", _sDebugLog));
                // Records an app activation with the SDK, but only after initialization succeeds.
                FB.ActivateApp();
            }
            else
            {
                Debug.LogError(string.Format("{0} Failed to initialize Facebook SDK", _sDebugLog));
            }
        }

        public void LogInWithReadPermissions(FacebookDelegate<ILoginResult> callback = null)
        {
            // As in the constructor, the caller's callback is combined with AuthCallback and runs
            // before it.
            FB.LogInWithReadPermissions(_sReadPermissions, callback += AuthCallback);
        }

        /// <summary>
        /// Shared by all instances and sent on every login.
        /// </summary>
        private static List<string> _sReadPermissions = new List<string>()
        {
            "public_profile",
            "email",
            "user_friends"
        };

        private void AuthCallback(ILoginResult result)
        {
            // Checks the SDK's login state rather than the result, so any outcome that leaves the
            // user logged out, errors included, is logged as a cancel.
            if (FB.IsLoggedIn)
            {
                _accessToken = AccessToken.CurrentAccessToken;

                Debug.Log(_accessToken.UserId);
                // Print current access token's granted permissions
                foreach (string perm in _accessToken.Permissions)
                {
                    Debug.Log(perm);
                }
            }
            else
            {
                Debug.Log(string.Format("User cancelled login."));
            }
        }

        /// <summary>
        /// 当hide unity的时候，这个会被回调。
        /// </summary>
        private void OnHideUnity(bool isGameShown)
        {
            if (!isGameShown)
            {
                DoHide();
            }
            else
            {
                DoShow();
            }
        }

        private void DoHide()
        {
            Debug.Log(string.Format("Should hide the game. Add hide operations here."));
            // Time scale 0 pauses time-scaled updates while the game view is hidden; DoShow sets
            // it back to exactly 1.
            Time.timeScale = 0;
        }

        private void DoShow()
        {
            Debug.Log(string.Format("{0} Show show the game. Add show operations here.", _sDebugLog));
            Time.timeScale = 1;
        }

        private AccessToken _accessToken;

        private static string _sDebugLog = "[Facebook Manager]:";

        #region Event Logging

        public void LogEvent(string eventName, Dictionary<string, object> payload)
        {
            // Only the event name and parameters are sent; no value to sum is passed.
            FB.LogAppEvent(eventName, payload: payload);
        }

        public void LogPurchase(float purchaseAmount, string purchaseCurrency, Dictionary<string, object> payload)
        {
            FB.LogPurchase(purchaseAmount, purchaseCurrency, payload);
        }

        #endregion

        #region Assertions

        /// <summary>
        /// 检查是否登陆了。
        /// </summary>
        public bool IsLoggedIn()
        {
            return FB.IsLoggedIn;
        }

        #endregion

    }
}
