// Stand-in for the IronSource (LevelPlay) ad SDK: no ad network here; once initialized a rewarded video is always ready, an interstitial is ready once loaded, and a shown ad plays to its end at once.
using System;

public class IronSource
{
    public static readonly IronSource Agent = new IronSource();

    public string appKey;
    public bool consent;
    private bool interstitialLoaded;

    public void init(string _appKey)
    {
        appKey = _appKey;
        UnityEngine.Debug.Log("[ironsource] init " + _appKey);
    }

    public void setConsent(bool _consent)
    {
        consent = _consent;
    }

    public bool isRewardedVideoAvailable()
    {
        return appKey != null;
    }

    public void showRewardedVideo()
    {
        if (!isRewardedVideoAvailable()) return;
        UnityEngine.Debug.Log("[ironsource] rewarded video shown");
        IronSourceEvents.Raise(IronSourceEvents.Ad.Rewarded);
        IronSourceEvents.Raise(IronSourceEvents.Ad.VideoClosed);
    }

    public void loadInterstitial()
    {
        // Loading succeeds at once once init has run, and no ready or load-failed event is raised,
        // where the real SDK loads in the background and reports the outcome through events.
        interstitialLoaded = appKey != null;
    }

    public bool isInterstitialReady()
    {
        return interstitialLoaded;
    }

    public void showInterstitial()
    {
        if (!interstitialLoaded) return;
        interstitialLoaded = false;
        UnityEngine.Debug.Log("[ironsource] interstitial shown");
        IronSourceEvents.Raise(IronSourceEvents.Ad.InterstitialClosed);
    }
}

public static class IronSourceEvents
{
    public static event Action onRewardedVideoAdRewardedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action onInterstitialAdClosedEvent;

    internal enum Ad { Rewarded, VideoClosed, InterstitialClosed }

    internal static void Raise(Ad _ad)
    {
        Action a = _ad == Ad.Rewarded ? onRewardedVideoAdRewardedEvent : _ad == Ad.VideoClosed ? onRewardedVideoAdClosedEvent : onInterstitialAdClosedEvent;
        if (a != null) a();
    }
}
