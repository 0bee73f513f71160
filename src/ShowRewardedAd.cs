/*
 * Shows a rewarded video from the AdMobService singleton; the static callbacks only raise flags,
 * and Update turns a reward followed by a close into one call of the overridable reward handler,
 * which logs the impression to S_Firebase.
 */
using GoogleMobileAds.Api;
using System;
using UnityEngine;

public class ShowRewardedAd : MonoBehaviour
{
    public string rewardedAdCaseId;
    private AdMobService admob;
    /// <summary>
    /// Static, so shared by all instances; only the instance that asked for the ad handles the
    /// reward after the close.
    /// </summary>
    private static bool adClosed, adAwaitingRewarded;
    private static ShowRewardedAd requester;

    public void WatchAd()
    {
        if (admob == null)
        {
            admob = AdMobService.Instance;
            if (admob == null)
                return;
        }

        RewardBasedVideoAd rewardBasedVideoAd = admob.GetRewardedAd();
        rewardBasedVideoAd.OnAdRewarded += CheatAdCrash_OnRewarded;
        rewardBasedVideoAd.OnAdClosed += CheatAdCrash_OnClosed;
        requester = this;
        admob.ShowRewardBasedVideoAd(rewardedAdCaseId, OnAdClosedHandler);
    }

    private void Update()
    {
        if (adClosed && requester == this)
        {
            if (adAwaitingRewarded)
            {
                // Runs only once the ad has closed, and passes a new empty Reward rather than the
                // ad's own.
                OnUserEarnedReward_Handler(this, new Reward());
                adAwaitingRewarded = false;
            }

            adClosed = false;
        }
    }

    protected virtual void OnAdClosedHandler(object _sender, EventArgs _args) { }

    private static void CheatAdCrash_OnClosed(object _sender, EventArgs _args)
    {
        adClosed = true;
    }

    private static void CheatAdCrash_OnRewarded(object _sender, Reward _arg)
    {
        adAwaitingRewarded = true;
    }

    protected virtual void OnUserEarnedReward_Handler(object _sender, Reward _args)
    {
        if (S_Firebase.Instance != null)
            S_Firebase.Instance.LogRewardedAdsImpression(rewardedAdCaseId);
    }
}
