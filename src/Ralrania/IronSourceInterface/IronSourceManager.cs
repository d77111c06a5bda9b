/*
 * Wraps the IronSource SDK for rewarded video ads. Constructing the manager initializes the SDK
 * for the rewarded video unit, turns on network state tracking, subscribes private handlers to
 * IronSourceEvents and validates the integration. Each handler logs with the [IronSource] prefix
 * and re-raises the callback through the manager's own public events, so game code subscribes
 * here. PlacementNameMethods turns the PlacementName enum into the placement strings passed to
 * showRewardedVideo.
 */
using System;
using UnityEngine;
using VelveZo.Core.GameInstancing;
using ActionHelper = VelveZo.Core.ActionHelper;

namespace Ralrania.IronSourceInterface
{
    public static class PlacementNameMethods
    {
        /// <summary>
        /// A value without a case returns a descriptive string instead of throwing, and
        /// ShowRewardedVideo still passes that string to the SDK.
        /// </summary>
        public static string GetString(this PlacementName placementName)
        {
            switch (placementName)
            {
                case PlacementName.DefaultRewardedVideo:
                    return "DefaultRewardedVideo";
                case PlacementName.OpenAppVideo:
                    return "OpenAppVideo";
                case PlacementName.StoreVideo:
                    return "StoreVideo";
                default:
                    return "Unimplemented type: " + placementName;
            }
        }
    }
    
    public class IronSourceManager
    {
        static string _sDebugLog = "[IronSource]: ";
        
        private RalraniaGameController _ralraniaGameController;
        /// <summary>
        /// Resolved on first use from GameManager.main.gameController. The explicit cast throws
        /// InvalidCastException if that controller is another type, and a null result is looked up
        /// again on the next access.
        /// </summary>
        private RalraniaGameController ralraniaGameController 
        {
            get
            {
                if (_ralraniaGameController == null)
                    _ralraniaGameController = (RalraniaGameController)GameManager.main.gameController;
                return _ralraniaGameController;
            }
        }
        
        /// <summary>
        /// Public mirrors of the SDK's rewarded video callbacks, raised by the handlers below with
        /// the same arguments.
        /// </summary>
        public event Action onRewardedVideoAdOpenedEvent;
        public event Action onRewardedVideoAdClosedEvent;
        public event Action<bool> onRewardedVideoAvailabilityChangedEvent;
        public event Action onRewardedVideoAdStartedEvent;
        public event Action onRewardedVideoAdEndedEvent;
        public event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
        public event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;
     
        public IronSourceManager()
        {
            string appKey = "YOUR_IRONSOURCE_APP_KEY";
            IronSource.Agent.init (appKey, IronSourceAdUnits.REWARDED_VIDEO);
            IronSource.Agent.shouldTrackNetworkState(true);
            RegisterEvents();
            IronSource.Agent.validateIntegration();
            Debug.Log(_sDebugLog + "Initialized IronSource");
        }
        
        public void SetPaused(bool isPaused)
        {
            IronSource.Agent.onApplicationPause(isPaused); 
        }
        
        public bool isRewardedVideoAvailable
        {
            get { return IronSource.Agent.isRewardedVideoAvailable(); }
        }
        
        public void ShowRewardedVideo(PlacementName placementName = PlacementName.DefaultRewardedVideo)
        {
            // The first call after launch only sets HasLoadedAppForFirstTime and shows nothing;
            // later calls show the ad if one is available.
            if (ralraniaGameController.HasLoadedAppForFirstTime)
            {
                
                if (IronSource.Agent.isRewardedVideoAvailable())
                {
                    IronSource.Agent.showRewardedVideo(placementName.GetString());
                    // After the show call, this logs a watch_ad analytics event built from the
                    // attribution dictionary plus the current chapter's full title.
                    var attribution = ralraniaGameController.adjustManager.GetAttributionAsDictionary();
                    attribution.Add("chapter", ralraniaGameController.mainRalraniaInstance.currentChapter.FullTitle);
                    ralraniaGameController.appEventLogger.LogEvent("watch_ad", attribution);
                }
                else
                    Debug.LogWarning(_sDebugLog + "Attempt to show placement "+ placementName.GetString()+" unsuccessful because rewarded video is unavailable");
            } else
                ralraniaGameController.HasLoadedAppForFirstTime = true;
        }
        
        /// <summary>
        /// Handlers are added and never removed in this class, so each constructed manager adds its
        /// own set to the static IronSourceEvents.
        /// </summary>
        private void RegisterEvents()
        {
            //Add Rewarded Video Events
            IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
            IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
            IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;
            IronSourceEvents.onRewardedVideoAdStartedEvent += RewardedVideoAdStartedEvent;
            IronSourceEvents.onRewardedVideoAdEndedEvent += RewardedVideoAdEndedEvent;
            IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
            IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;
        }
        
        void RewardedVideoAdOpenedEvent()
        {
            Debug.Log(_sDebugLog + "RewardedVideoAdOpenedEvent");
            ActionHelper.FireAction(onRewardedVideoAdOpenedEvent);
        }

        void RewardedVideoAdClosedEvent()
        {
            Debug.Log(_sDebugLog + "RewardedVideoAdClosedEvent");
            ActionHelper.FireAction(onRewardedVideoAdClosedEvent);
        }

        void RewardedVideoAvailabilityChangedEvent(bool available)
        {
            Debug.Log(_sDebugLog + "RewardedVideoAvailabilityChangedEvent");
            Debug.Log(string.Format("{0} Reward video availability changed to {1}", _sDebugLog, available));
            ActionHelper.FireAction(onRewardedVideoAvailabilityChangedEvent, available);
        }

        void RewardedVideoAdStartedEvent()
        {
            Debug.Log(_sDebugLog + "RewardedVideoAdStartedEvent");
            ActionHelper.FireAction(onRewardedVideoAdStartedEvent);
        }

        void RewardedVideoAdEndedEvent()
        {
            Debug.Log(_sDebugLog + "RewardedVideoAdEndedEvent");
            ActionHelper.FireAction(onRewardedVideoAdEndedEvent);
        }

        void RewardedVideoAdRewardedEvent(IronSourcePlacement placement)
        {
            Debug.Log(_sDebugLog + "RewardedVideoAdRewardedEvent");
            // Logs the placement's reward name and amount before passing the placement to
            // subscribers.
            Debug.Log(string.Format("{0} Received video ad reward event with name: {1} and amount {2}", _sDebugLog, placement.getRewardName(), placement.getRewardAmount()));
            ActionHelper.FireAction(onRewardedVideoAdRewardedEvent, placement);
        }

        void RewardedVideoAdShowFailedEvent(IronSourceError error)
        {
            Debug.Log(_sDebugLog + "RewardedVideoAdShowFailedEvent");
            // The error code and description are logged, then the error object is passed on
            // unchanged.
            Debug.Log(string.Format(_sDebugLog + "Received error code: {0} with message: {1}", error.getErrorCode(), error.getDescription()));
            ActionHelper.FireAction(onRewardedVideoAdShowFailedEvent, error);
        }
    }
}
