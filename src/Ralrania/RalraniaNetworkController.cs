/*
 * Polls Unity's internet reachability once per frame and compares it with the value kept from the
 * previous frame, raising the lost event on a reachable-to-unreachable change and the resumed
 * event on the opposite change. Awake seeds the stored value, so the first Update raises nothing,
 * and subscribes ConnectionError.Show to the lost event.
 */
using System;
using VelveZo.Core;
using UnityEngine;
using UnityEngine.Networking;

namespace Ralrania
{
    public class RalraniaNetworkController : NSSingletonBehaviour<RalraniaNetworkController>
    {
        public event Action OnNetworkConnectionLost = () => { };
        public event Action OnNetworkConnectionResumed = () => { };

        /// <summary>
        /// Only Update writes this after Awake seeds it, so each event fires once per change, not
        /// on every frame the state persists.
        /// </summary>
        bool _wasNetworkReachableOnPreviousFrame = false;

        protected override void Awake()
        {
            base.Awake();
            _wasNetworkReachableOnPreviousFrame = isNetworkReachable;
            OnNetworkConnectionLost += ConnectionError.Show;
        }

        void Update()
        {
            bool isNetworkReachableNow = isNetworkReachable;

            if(_wasNetworkReachableOnPreviousFrame && !isNetworkReachableNow)
            {
                OnNetworkConnectionLost.FireAction();
            }
            else if(!_wasNetworkReachableOnPreviousFrame && isNetworkReachableNow)
            {
                OnNetworkConnectionResumed.FireAction();
            }

            _wasNetworkReachableOnPreviousFrame = isNetworkReachableNow;
        }

        public bool isNetworkReachable
        {
            get
            {
                // Carrier data and local area network both count as reachable here.
                return Application.internetReachability != NetworkReachability.NotReachable;
            }
        }
    }
}
