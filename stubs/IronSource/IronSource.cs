// Stand-in for the IronSource Unity SDK (ad network not available here): IronSource.Agent, IronSourceEvents, IronSourceError, IronSourcePlacement.
// Nothing is fetched: the stand-in settings decide the fill. Events are raised synchronously, in call order, on the caller's (engine loop) thread.
using System;
using System.Collections.Generic;

public class IronSource
{
    public const string INTERSTITIAL = "interstitial";
    public const string REWARDED_VIDEO = "rewarded_video";
    const int NO_ADS_TO_SHOW = 509;

    // Stand-in only (host or test): an interstitial and a rewarded video are available.
    public static bool standInFill = true;
    // Stand-in only: a shown rewarded video plays to the end; false: it is closed early.
    public static bool standInVideoCompletes = true;
    // Stand-in only: every ad shown, in order (INTERSTITIAL, REWARDED_VIDEO).
    public static readonly List<string> standInShown = new List<string>();

    public static readonly IronSource Agent = new IronSource();

    bool initialized;
    bool interstitialLoaded;
    readonly string advertiserId = Guid.NewGuid().ToString();

    // Stand-in only: back to a fresh start (not initialised, nothing loaded, fill on, video completes, nothing shown,
    // no ready listeners left by earlier scenes). Call it before building the scenes.
    public static void standInReset()
    {
        Agent.initialized = Agent.interstitialLoaded = false;
        IronSourceEvents.clearReadyListeners();
        standInFill = standInVideoCompletes = true;
        standInShown.Clear();
    }

    public void init(string appKey)
    {
        initialized = true;
    }

    public string getAdvertiserId()
    {
        return advertiserId;
    }

    public void loadInterstitial()
    {
        interstitialLoaded = initialized && standInFill;
        if (interstitialLoaded)
            IronSourceEvents.interstitialReady();
    }

    public bool isInterstitialReady()
    {
        return interstitialLoaded && standInFill;
    }

    public void showInterstitial()
    {
        if (!isInterstitialReady())
        {
            IronSourceEvents.interstitialShowFailed(new IronSourceError(NO_ADS_TO_SHOW, "No ads to show"));
            return;
        }
        interstitialLoaded = false;
        standInShown.Add(INTERSTITIAL);
        IronSourceEvents.interstitialShown();
    }

    public bool isRewardedVideoAvailable()
    {
        return initialized && standInFill;
    }

    public void showRewardedVideo()
    {
        if (!isRewardedVideoAvailable())
        {
            IronSourceEvents.rewardedVideoShowFailed(new IronSourceError(NO_ADS_TO_SHOW, "No ads to show"));
            return;
        }
        standInShown.Add(REWARDED_VIDEO);
        IronSourceEvents.rewardedVideoShown(standInVideoCompletes ? new IronSourcePlacement("DefaultRewardedVideo") : null);
    }
}

public static class IronSourceEvents
{
    public static event Action onInterstitialAdReadyEvent;
    public static event Action onInterstitialAdShowSucceededEvent;
    public static event Action<IronSourceError> onInterstitialAdShowFailedEvent;
    public static event Action onInterstitialAdClosedEvent;
    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;

    internal static void interstitialReady() { onInterstitialAdReadyEvent?.Invoke(); }
    internal static void clearReadyListeners() { onInterstitialAdReadyEvent = null; }
    internal static void interstitialShowFailed(IronSourceError error) { onInterstitialAdShowFailedEvent?.Invoke(error); }
    internal static void rewardedVideoShowFailed(IronSourceError error) { onRewardedVideoAdShowFailedEvent?.Invoke(error); }

    internal static void interstitialShown()
    {
        onInterstitialAdShowSucceededEvent?.Invoke();
        onInterstitialAdClosedEvent?.Invoke();
    }

    // rewarded is null when the video was closed before its end.
    internal static void rewardedVideoShown(IronSourcePlacement rewarded)
    {
        onRewardedVideoAdOpenedEvent?.Invoke();
        if (rewarded != null)
            onRewardedVideoAdRewardedEvent?.Invoke(rewarded);
        onRewardedVideoAdClosedEvent?.Invoke();
    }
}

public class IronSourceError
{
    readonly int code;
    readonly string description;

    internal IronSourceError(int code, string description)
    {
        this.code = code;
        this.description = description;
    }

    public override string ToString()
    {
        return code + " : " + description;
    }
}

public class IronSourcePlacement
{
    readonly string name;

    internal IronSourcePlacement(string name)
    {
        this.name = name;
    }

    public override string ToString()
    {
        return name;
    }
}
