// Stand-in for the ironSource mediation SDK for Unity (global namespace): records what the agent is asked in IronSource.Calls; no rewarded video is ever available, so its events never fire.
using System;
using System.Collections.Generic;

public class IronSource
{
    public static IronSource Agent { get; } = new IronSource();

    /// <summary>Every agent call as "name(arguments)", in order, e.g. "onApplicationPause(True)".</summary>
    public static readonly List<string> Calls = new List<string>();

    public void init(string appKey, params string[] adUnits) { Calls.Add("init(" + appKey + ", " + string.Join(", ", adUnits) + ")"); }
    public void shouldTrackNetworkState(bool track) { Calls.Add("shouldTrackNetworkState(" + track + ")"); }
    public void validateIntegration() { Calls.Add("validateIntegration()"); }
    public void onApplicationPause(bool isPaused) { Calls.Add("onApplicationPause(" + isPaused + ")"); }

    public bool isRewardedVideoAvailable()
    {
        Calls.Add("isRewardedVideoAvailable()");
        return false;
    }

    public void showRewardedVideo(string placementName) { Calls.Add("showRewardedVideo(" + placementName + ")"); }
}

public static class IronSourceAdUnits
{
    public const string REWARDED_VIDEO = "rewardedvideo";
}

public static class IronSourceEvents
{
    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action onRewardedVideoAdStartedEvent;
    public static event Action onRewardedVideoAdEndedEvent;
    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;
}

public class IronSourcePlacement
{
    private readonly string _rewardName;
    private readonly int _rewardAmount;

    public IronSourcePlacement(string rewardName, int rewardAmount) { _rewardName = rewardName; _rewardAmount = rewardAmount; }

    public string getRewardName() { return _rewardName; }
    public int getRewardAmount() { return _rewardAmount; }
}

public class IronSourceError
{
    private readonly int _code;
    private readonly string _description;

    public IronSourceError(int errorCode, string errorDescription) { _code = errorCode; _description = errorDescription; }

    public int getErrorCode() { return _code; }
    public string getDescription() { return _description; }
}
