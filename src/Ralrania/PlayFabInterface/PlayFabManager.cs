/*
 * Logs the client into PlayFab as soon as it is constructed and holds back other work until that
 * login succeeds. Callers, including PlayFabEconomy, pass their requests to IsInitialized, which
 * runs them at once after login or queues them in a multicast delegate that Initialize fires once.
 * HandlePlayFabError sorts failures: session errors ask the game controller to reconnect and
 * return true so callers resend, while other errors go to OnError. The economy wrapper, session
 * ticket and player ID stay null until the first successful login.
 */
using PlayFab;
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using PlayFab.Json;
using UnityEngine;
using VelveZo.Core;

namespace Ralrania.PlayFabInterface
{
    public class PlayFabManager
    {
		private static string _sDebugLog = "[PlayFabManager]:";

        /// <summary>
        /// Fired for every error that HandlePlayFabError does not treat as a session error.
        /// </summary>
        public Action<PlayFabError> OnError;

        private string _sessionTicket;
        private string _playFabId;
        private bool _isInitialized = false;

        PlayFabEconomy _playFabEconomy;

        /// <summary>
        /// Holds callbacks added before login; Initialize clears it after running them so that none
        /// fires twice.
        /// </summary>
        Action _initializedCallback = null;

        public PlayFabManager(string titleId)
        {
            // TitleId must be set before Login builds its request, because the Android request
            // copies it.
            PlayFabSettings.TitleId = titleId;

            Login();
        }

        public void IsInitialized(Action initializedCallback)
        {
            if(_isInitialized)
            {
                initializedCallback.FireAction();
            }
            else
            {
                // += keeps every pending caller, and they fire in the order they were queued.
                _initializedCallback += initializedCallback;
            }
        }

        public void GetContinentCode(Action<string> callback)
        {
            IsInitialized(() => {
                GetUserDataRequest getDataRequest = new GetUserDataRequest
                {
                    Keys = null
                };
                // Failures here are only logged and never passed to HandlePlayFabError, so there
                // is no reconnect or retry. The callback gets null both when the key is missing
                // and when the request fails.
                PlayFabClientAPI.GetUserData(getDataRequest, delegate (GetUserDataResult userDataResult) {
                    if (!userDataResult.Data.ContainsKey("ContinentCode"))
                    {
                        callback.FireAction(null);
                    }
                    else
                    {
                        callback.FireAction(userDataResult.Data["ContinentCode"].Value);
                    }
                }, delegate (PlayFabError userDataFailure) {
                    Debug.LogError(String.Format("{0} Could not complete user data request. Error message: {1}", _sDebugLog, userDataFailure.ErrorMessage));
                    callback.FireAction(null);
                }, null);
            } );
        }

        public void GetCountryCode(Action<string> callback)
        {
            IsInitialized(() => {
                GetUserDataRequest getDataRequest = new GetUserDataRequest
                {
                    Keys = null
                };
                // Same lookup as GetContinentCode, for the CountryCode key.
                PlayFabClientAPI.GetUserData(getDataRequest, delegate (GetUserDataResult userDataResult) {
                    if (!userDataResult.Data.ContainsKey("CountryCode"))
                    {
                        callback.FireAction(null);
                    }
                    else
                    {
                        callback.FireAction(userDataResult.Data["CountryCode"].Value);
                    }
                }, delegate (PlayFabError userDataFailure) {
                    Debug.LogError(String.Format("{0} Could not complete user data request. Error message: {1}", _sDebugLog, userDataFailure.ErrorMessage));
                    callback.FireAction(null);
                }, null);
            });
        }

        public bool IsLoggedIn()
        {
            return PlayFabClientAPI.IsClientLoggedIn();
        }

        void Initialize()
        {
            // The economy is created and the flag set before the queued callbacks fire. The
            // callbacks can therefore already use economy, and any IsInitialized call they make
            // runs immediately.
            _playFabEconomy = new PlayFabEconomy(this);
             _isInitialized = true;
            _initializedCallback.FireAction();
            _initializedCallback = null;

            // From here on, economy errors are routed back into HandlePlayFabError.
            _playFabEconomy.OnError += OnEconomyError;
        }

        void Login()
        {
            // Always uses the Android device login, including the retries made from
            // OnLoginFailure.
            Login(LoginType.Android);
        }

        private void Login(LoginType loginType)
        {
			// When the client already counts as logged in, no request is sent, so this call never
			// reaches OnLoginSuccess or Initialize.
			if (!IsLoggedIn())
			{
				switch (loginType)
				{
					case LoginType.Android:
						// With CreateAccount set, the first login from a device creates its
						// account, keyed by the Unity device identifier.
						LoginWithAndroidDeviceIDRequest androidRequest = new LoginWithAndroidDeviceIDRequest()
						{
							TitleId = PlayFabSettings.TitleId,
							CreateAccount = true,
							AndroidDeviceId = SystemInfo.deviceUniqueIdentifier
						};
						PlayFabClientAPI.LoginWithAndroidDeviceID(androidRequest, OnLoginSuccess, OnLoginFailure);
						break;
					case LoginType.Custom:
						// Keyed by the active social platform's local user ID.
						LoginWithCustomIDRequest request = new LoginWithCustomIDRequest
						{
							CustomId = Social.Active.localUser.id,
							CreateAccount = true
						};
						PlayFabClientAPI.LoginWithCustomID(request, OnLoginSuccess, OnLoginFailure);
						break;
					// Sends nothing, so no login callback runs.
					case LoginType.iOS:
						//Not implemented
						break;
					case LoginType.Unknown:
						// Every client taking this path uses the same literal custom ID and
						// therefore the same account.
						LoginWithCustomIDRequest unknownRequest = new LoginWithCustomIDRequest
						{
							CustomId = "Unknown",
							CreateAccount = true
						};
						PlayFabClientAPI.LoginWithCustomID(unknownRequest, OnLoginSuccess, OnLoginFailure);
						break;
					default:
						Debug.LogError(String.Format("{0} Unimplemented login type: {1}",_sDebugLog, loginType));
						break;
				}
			}
        }

        void OnLoginSuccess(LoginResult result)
        {
            _sessionTicket = result.SessionTicket;
            _playFabId = result.PlayFabId;
            // Initialize runs on every successful login: it creates a fresh economy object and
            // fires any callbacks queued since.
            Initialize();
        }

        void OnLoginFailure(PlayFabError error)
        {
            Debug.LogWarning(String.Format("{0} Could not login...", _sDebugLog));
            // Only session errors lead to another attempt. Other failures leave the manager
            // uninitialized, with its queued callbacks still waiting.
            if (HandlePlayFabError(error))
            {
                Login();
            }
        }

        public void OnEconomyError(PlayFabError error)
        {
            HandlePlayFabError(error);
        }

        public void LogEvent(string eventName, Dictionary<string, object> body)
        {
            IsInitialized(() => {
                // The timestamp is taken when the request is built. For a queued call that is
                // after login, and it is taken again on each retry.
                var request = new WriteClientPlayerEventRequest()
                {
                    EventName = eventName,
                    Timestamp = DateTime.UtcNow,
                    Body = body
                };

                PlayFabClientAPI.WritePlayerEvent(request, delegate (WriteEventResponse response) {
                    Debug.Log(String.Format("{0} Successful PlayFab Event: {1}", _sDebugLog, request.EventName));
                },
                delegate (PlayFabError error) {
                    // Session errors resend the same event; other failures are dropped after
                    // OnError fires.
                    if (HandlePlayFabError(error))
                    {
                        LogEvent(eventName, body);
                    }
                });
            } );
        }

        public bool HandlePlayFabError(PlayFabError error)
        {
            Debug.LogError(string.Format("{0} PlayFab error encountered. Error code {1}. \nError message: {2}. \nError report: {3}", 
				_sDebugLog, error.Error, error.ErrorMessage, error.GenerateErrorReport()));

            switch(error.Error)
            {
                case PlayFabErrorCode.NotAuthenticated:
                case PlayFabErrorCode.InvalidSessionTicket:
					// The cast throws if the game controller is not a RalraniaGameController. A
					// null controller makes the method return false without firing OnError.
					RalraniaGameController gameController = (RalraniaGameController)VelveZo.Core.GameInstancing.GameManager.main.gameController;
                    if (gameController != null)
                    {
                        gameController.ReconnectPlayFab();
                        // Returning true tells the caller to resend its request.
                        return true;
                    }
                    break;
                default:
                    OnError.FireAction(error);
                    break;
            }
            return false;
        }

        public PlayFabEconomy economy
        {
            get { return _playFabEconomy; }
        }

        public string sessionTicket
        {
            get { return _sessionTicket; }
        }

        public string playFabId
        {
            get { return _playFabId; }
        }
    }
}
