/*
 * Wraps the Adjust SDK. It sends named events with callback parameters and reads the install
 * attribution, either raw or flattened into a dictionary of adjust_-prefixed keys.
 */
using UnityEngine;
using System.Collections.Generic;
using com.adjust.sdk;

namespace Ralrania.AdjustInterface
{
    public class AdjustManager
    {
        public void LogEvent(string eventName, Dictionary<string, object> payload)
        {
            var adjustEvent = new AdjustEvent(eventName);

            foreach(var kvp in payload)
            {
                // Each payload value is cast to string, so values must be strings or null. Any
                // other type throws InvalidCastException before the event is tracked.
                adjustEvent.addCallbackParameter(kvp.Key, (string)kvp.Value);
            }

            Adjust.trackEvent(adjustEvent);
        }

        public AdjustAttribution GetAttribution()
        {
            return Adjust.getAttribution();
        }

        public Dictionary<string, object> GetAttributionAsDictionary()
        {
            var payload = new Dictionary<string, object>();

            var attr = GetAttribution();
            // When there is no attribution yet, the dictionary holds a single adjust_info entry
            // instead of the eight attribution fields.
            if(attr != null)
            {
                payload.Add("adjust_adgroup", attr.adgroup);
                payload.Add("adjust_adid", attr.adid);
                payload.Add("adjust_campaign", attr.campaign);
                payload.Add("adjust_clickLabel", attr.clickLabel);
                payload.Add("adjust_creative", attr.creative);
                payload.Add("adjust_network", attr.network);
                payload.Add("adjust_trackerName", attr.trackerName);
                payload.Add("adjust_trackerToken", attr.trackerToken);
            }
            else
            {
                payload.Add("adjust_info", "[empty]");
            }

            return payload;
        }
    }
}
