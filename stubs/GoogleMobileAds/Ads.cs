/*
 * Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api). No ad server here: a load
 * completes on a later frame (and fails for an empty ad unit id), showing a loaded ad plays it
 * through its events at once, and each step prints one line.
 */
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId) => Debug.Log($"[ads] initialised {appId}");
        public static void SetiOSAppPauseOnBackground(bool pause) { }
    }

    public class AdSize
    {
        public readonly int width, height;
        public AdSize(int width, int height) { this.width = width; this.height = height; }
        public static readonly AdSize Banner = new AdSize(320, 50);
        public static readonly AdSize SmartBanner = new AdSize(-1, -1);
    }

    public enum AdPosition { Top, Bottom, TopLeft, TopRight, BottomLeft, BottomRight, Center }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    /// <summary>One ad unit: loads on a later frame, then can be shown once.</summary>
    public abstract class AdUnit
    {
        protected string adUnitId;
        protected bool loaded;
        protected abstract string Kind { get; }
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        protected void Load(string unitId)
        {
            adUnitId = unitId;
            Engine.Later(() =>
            {
                if (string.IsNullOrEmpty(adUnitId))
                {
                    Debug.Log($"[ads] {Kind} failed to load");
                    OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "Invalid ad unit id" });
                    return;
                }
                loaded = true;
                Debug.Log($"[ads] {Kind} {adUnitId} loaded");
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded() => loaded;

        protected bool Open()
        {
            if (!loaded) return false;
            loaded = false;
            Debug.Log($"[ads] {Kind} {adUnitId} shown");
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            return true;
        }

        protected void Close() => OnAdClosed?.Invoke(this, EventArgs.Empty);
    }

    public class BannerView : AdUnit
    {
        protected override string Kind => "banner";
        /// <summary>
        /// adSize and position are ignored, so nothing is laid out; the SDK places the banner by
        /// them.
        /// </summary>
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { this.adUnitId = adUnitId; }
        public void LoadAd(AdRequest request) => Load(adUnitId);
        public void Show() => Debug.Log($"[ads] banner {adUnitId} shown");
        public void Hide() => Debug.Log($"[ads] banner {adUnitId} hidden");
        public void Destroy() => Debug.Log($"[ads] banner {adUnitId} destroyed");
    }

    public class InterstitialAd : AdUnit
    {
        protected override string Kind => "interstitial";
        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }
        public void LoadAd(AdRequest request) => Load(adUnitId);
        /// <summary>
        /// Closes the moment it opens; the SDK raises OnAdClosed only when the user dismisses the
        /// ad.
        /// </summary>
        public void Show() { if (Open()) Close(); }
        public void Destroy() => Debug.Log($"[ads] interstitial {adUnitId} destroyed");
    }

    public class RewardedAd : AdUnit
    {
        protected override string Kind => "rewarded ad";
        public RewardedAd(string adUnitId) { this.adUnitId = adUnitId; }
        public void LoadAd(AdRequest request) => Load(adUnitId);
        /// <summary>
        /// No reward event is raised here; the SDK's RewardedAd reports the reward when the user
        /// earns it.
        /// </summary>
        public void Show() { if (Open()) Close(); }
    }

    /// <summary>The one rewarded video: opening, started, rewarded and closed in turn when shown.</summary>
    public class RewardBasedVideoAd : AdUnit
    {
        protected override string Kind => "rewarded ad";
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public void LoadAd(AdRequest request, string adUnitId) => Load(adUnitId);
        public void Show()
        {
            if (!Open()) return;
            OnAdStarted?.Invoke(this, EventArgs.Empty);
            // The reward has a null Type and an Amount of 0; the SDK passes the reward set up for
            // the ad unit.
            OnAdRewarded?.Invoke(this, new Reward());
            Close();
        }
    }
}
