// Stand-in for the ironSource Unity SDK (IronSource, IronSourceEvents, IronSourceConfig, IronSourcePlacement, IronSourceError): no rewarded video is ever available and none is rewarded unless a test's own call sets it (IronSource.Agent.SetVideoAvailable / rewardNextVideo).
using System;

public class IronSourcePlacement
{
    private readonly string _name;
    private readonly string _rewardName;
    private readonly int _rewardAmount;

    public IronSourcePlacement(string name, string rewardName, int rewardAmount)
    {
        _name = name;
        _rewardName = rewardName;
        _rewardAmount = rewardAmount;
    }

    public string getPlacementName() { return _name; }
    public string getRewardName() { return _rewardName; }
    public int getRewardAmount() { return _rewardAmount; }
}

public class IronSourceError
{
    private readonly int _code;
    private readonly string _description;

    public IronSourceError(int code, string description)
    {
        _code = code;
        _description = description;
    }

    public int getErrorCode() { return _code; }
    public string getDescription() { return _description; }
}

public static class IronSourceEvents
{
    public static event Action onRewardedVideoAdStartedEvent;
    public static event Action onRewardedVideoAdEndedEvent;
    public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;
    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static event Action onOfferwallClosedEvent;
    public static event Action onOfferwallOpenedEvent;

    /// <summary>A fresh SDK: nobody listens yet.</summary>
    internal static void Clear()
    {
        onRewardedVideoAdStartedEvent = null;
        onRewardedVideoAdEndedEvent = null;
        onRewardedVideoAdShowFailedEvent = null;
        onRewardedVideoAdOpenedEvent = null;
        onRewardedVideoAdClosedEvent = null;
        onRewardedVideoAdRewardedEvent = null;
        onRewardedVideoAvailabilityChangedEvent = null;
        onOfferwallClosedEvent = null;
        onOfferwallOpenedEvent = null;
    }

    internal static void RaiseAvailabilityChanged(bool available) { onRewardedVideoAvailabilityChangedEvent?.Invoke(available); }

    /// <summary>The SDK's callbacks for one shown video, in the SDK's order.</summary>
    internal static void RaiseShown(bool rewarded)
    {
        onRewardedVideoAdOpenedEvent?.Invoke();
        onRewardedVideoAdStartedEvent?.Invoke();
        onRewardedVideoAdEndedEvent?.Invoke();
        // The rewarded placement is always named DefaultRewardedVideo with one unit of Reward in
        // this stub, whereas the real SDK reports the placement and reward configured for the app.
        if (rewarded) onRewardedVideoAdRewardedEvent?.Invoke(new IronSourcePlacement("DefaultRewardedVideo", "Reward", 1));
        onRewardedVideoAdClosedEvent?.Invoke();
    }

    internal static void RaiseShowFailed(IronSourceError error) { onRewardedVideoAdShowFailedEvent?.Invoke(error); }
}

public class IronSourceConfig
{
    public static IronSourceConfig Instance { get; } = new IronSourceConfig();

    public bool clientSideCallbacks { get; private set; }

    public void setClientSideCallbacks(bool status) { clientSideCallbacks = status; }
}

public class IronSource
{
    public static IronSource Agent { get; private set; } = new IronSource();

    /// <summary>A fresh SDK, as on a new start: no video, no reward, no listeners.</summary>
    public static void Reset()
    {
        Agent = new IronSource();
        IronSourceEvents.Clear();
    }

    private bool _videoAvailable;

    /// <summary>Set by a test's own call only: the next shown video is rewarded.</summary>
    public bool rewardNextVideo;

    public string userId { get; private set; }
    public string appKey { get; private set; }
    public int shownVideos { get; private set; }

    /// <summary>A test's own call: the network reports a video ready (or gone).</summary>
    public void SetVideoAvailable(bool available)
    {
        _videoAvailable = available;
        IronSourceEvents.RaiseAvailabilityChanged(available);
    }

    public void init(string appKey)
    {
        this.appKey = appKey;
        IronSourceEvents.RaiseAvailabilityChanged(_videoAvailable);
    }

    public void setUserId(string id) { userId = id; }
    /// <summary>
    /// These calls are ignored in this stub, while the real SDK acts on them; for example,
    /// validateIntegration logs an integration report there.
    /// </summary>
    public void shouldTrackNetworkState(bool track) { }
    public void setConsent(bool consent) { }
    public void setAdaptersDebug(bool enabled) { }
    public void validateIntegration() { }
    public void onApplicationPause(bool paused) { }

    public bool isRewardedVideoAvailable() { return _videoAvailable; }

    public void showRewardedVideo()
    {
        if (!_videoAvailable)
        {
            IronSourceEvents.RaiseShowFailed(new IronSourceError(509, "No ads to show"));
            return;
        }
        shownVideos++;
        bool rewarded = rewardNextVideo;
        rewardNextVideo = false;
        _videoAvailable = false;
        IronSourceEvents.RaiseShown(rewarded);
        IronSourceEvents.RaiseAvailabilityChanged(false);
    }

    /// <summary>
    /// Always false in this stub, and showOfferwall does nothing, while the real SDK reports and
    /// shows an offerwall once one is loaded.
    /// </summary>
    public bool isOfferwallAvailable() { return false; }

    public void showOfferwall() { }
}
