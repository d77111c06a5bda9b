// Stand-in for the Adjust SDK for Unity (com.adjust.sdk): records tracked events in Adjust.TrackedEvents; attribution is null until a test sets Adjust.Attribution.
using System.Collections.Generic;

namespace com.adjust.sdk
{
    public class Adjust
    {
        /// <summary>Every event tracked, in order.</summary>
        public static readonly List<AdjustEvent> TrackedEvents = new List<AdjustEvent>();
        /// <summary>Stand-in only: what getAttribution answers (null: none received yet).</summary>
        public static AdjustAttribution Attribution;

        /// <summary>Stand-in only: no events, no attribution.</summary>
        public static void Reset()
        {
            TrackedEvents.Clear();
            Attribution = null;
        }

        public static void trackEvent(AdjustEvent adjustEvent) { TrackedEvents.Add(adjustEvent); }

        public static AdjustAttribution getAttribution() { return Attribution; }
    }

    public class AdjustEvent
    {
        public string eventToken { get; }
        /// <summary>Callback parameters in the order added.</summary>
        public List<KeyValuePair<string, string>> callbackParameters { get; } = new List<KeyValuePair<string, string>>();

        public AdjustEvent(string eventToken) { this.eventToken = eventToken; }

        public void addCallbackParameter(string key, string value) { callbackParameters.Add(new KeyValuePair<string, string>(key, value)); }
    }

    public class AdjustAttribution
    {
        public string adid { get; set; }
        public string trackerToken { get; set; }
        public string trackerName { get; set; }
        public string network { get; set; }
        public string campaign { get; set; }
        public string adgroup { get; set; }
        public string creative { get; set; }
        public string clickLabel { get; set; }
    }
}
