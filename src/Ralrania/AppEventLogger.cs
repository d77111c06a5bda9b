/*
 * Forwards named analytics events and their payload dictionaries to the PlayFab, Facebook and
 * Adjust managers it is given. LogEvent sends to PlayFab and Facebook only, and each service also
 * has its own method for direct use.
 */
using System.Collections.Generic;
using Ralrania.FacebookInterface;
using Ralrania.PlayFabInterface;
using Ralrania.AdjustInterface;
using UnityEngine;

namespace Ralrania {
	
	public class AppEventLogger {

        private const string _sDebugLog = "[AppEventLogger]:";

		private FacebookManager _facebookManager;
		private PlayFabManager _playFabManager;
		private AdjustManager _adjustManager;

		public AppEventLogger(
			FacebookManager facebookManager,
			PlayFabManager playFabManager, AdjustManager adjustManager) {

			_facebookManager = facebookManager;
			_playFabManager = playFabManager;
			_adjustManager = adjustManager;

		}

		public void LogEvent(string eventName, Dictionary<string, object> payload) {

			LogPlayFabEvent(eventName, payload);
			LogFacebookEvent(eventName, payload);
		}

		public void LogPlayFabEvent(string eventName, Dictionary<string, object> payload){
            
            // A null payload is never forwarded to PlayFab; it is only written to the Unity
            // console.
            if (payload != null)
            {
                _playFabManager.LogEvent(eventName, payload);
            }
            else
            {
                UnityEngine.Debug.Log("PlayFab Payload is null");
            }
				
		}

		public void LogFacebookEvent(string eventName, Dictionary<string, object> payload) {
            // The Facebook manager receives a filtered copy of the payload, or null if the payload
            // was null.
            _facebookManager.LogEvent(eventName, StripNullEntries(payload));
		}

		public void LogAdjustEvent(string eventName, Dictionary<string, object> payload) {
			_adjustManager.LogEvent(eventName, payload);
		}

        /// <summary>
        /// Returns a new dictionary that holds only the entries with non-null values, leaving the
        /// caller's dictionary unchanged. For example, {a:1, b:null} becomes {a:1}. A null input
        /// returns null.
        /// </summary>
        private Dictionary<string, object> StripNullEntries(Dictionary<string, object> payload)
        {
            Dictionary<string, object> newPayload = null;
            if (payload != null)
            {
                newPayload = new Dictionary<string, object>();
                foreach (KeyValuePair<string, object> entry in payload)
                {
                    if (entry.Value != null)
                    {
                        newPayload.Add(entry.Key, entry.Value);
                    }
                }
            }

            return newPayload;
        }

	}

}
