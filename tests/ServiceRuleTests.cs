/*
 * The rules behind the upgrades, the store, analytics, ads, the services' single copies and the
 * database look-ups, with the scripts' objects made directly.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using Firebase.Messaging;
using GoogleMobileAds.Api;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit never runs two tests of one collection at the same time, so these tests do not interleave
/// with other classes in the "Engine" collection while they create scene objects and step frames.
/// </summary>
[Collection("Engine")]
public class ServiceRuleTests
{
    /// <summary>
    /// xUnit builds a new instance of the class for each test, so InProcess.Ready() runs before
    /// every test method here.
    /// </summary>
    public ServiceRuleTests() => InProcess.Ready();

    [Fact]
    public void Better_box_costs_gold_first_then_store_keys_until_maxed()
    {
        // A Purchaser is created only when none exists, because a second copy would destroy
        // itself, as A_second_copy_of_a_lasting_service_destroys_itself checks.
        if (Purchaser.Instance == null) new GameObject("Purchaser").AddComponent<Purchaser>();
        var upgrade = InProcess.Make<BetterBoxUpgrade>();
        // One frame is stepped so the new component has run its start-up before its state is read.
        InProcess.Frames(1);
        // Adding the negative of the balance plus the target sets the balance exactly: from any
        // value v, v + (-v + 4999999) gives 4,999,999, one short of the price paid below.
        PlayerMoney.ChangeValue(-PlayerMoney.Value + 4999999);
        Assert.True(upgrade.UseGoldToUpgrade);
        Assert.Equal(Purchaser.ProductKey.None, upgrade.CurrentIapKey);
        // At one coin below the price the gold upgrade refuses and the level stays at 0.
        Assert.False(upgrade.IncreaseLevelWithGold());
        Assert.Equal(0, upgrade.CurrentLevel);

        // The extra coin makes 5,000,000, the upgrade succeeds and the balance drops to 0, so the
        // first gold level costs exactly 5,000,000.
        PlayerMoney.ChangeValue(1);
        Assert.True(upgrade.IncreaseLevelWithGold());
        Assert.Equal(0, PlayerMoney.Value);
        Assert.Equal(1, upgrade.CurrentLevel);
        // After the single gold level, the gold cost reads -1 and the next store key is
        // BetterBox2, so all further levels come only through the store.
        Assert.Equal(-1, upgrade.CurrentGoldCost);
        Assert.Equal(Purchaser.ProductKey.BetterBox2, upgrade.CurrentIapKey);

        // IncreaseLevelByIap returns false once no level is left, so this loop runs until the
        // upgrade is maxed. The saved count of 33 is the cap.
        while (upgrade.IncreaseLevelByIap()) { }
        Assert.True(upgrade.Maxed);
        Assert.Equal(33, MyPlayerPrefs.BetterBoxUpgradeCount);
        // A maxed upgrade refuses gold as well as store purchases.
        Assert.False(upgrade.IncreaseLevelWithGold());
    }

    [Fact]
    public void Analytics_queue_events_until_set_up_replay_them_every_ten_seconds_and_log_tokens_and_messages()
    {
        var firebase = InProcess.Make<S_Firebase>();
        var printed = InProcess.Printed(() =>
        {
            // These four events are logged before set-up finishes. The merger unlock prints the
            // initialisation failure message, yet all four are still held and replayed later in
            // this same order.
            firebase.LogMergerUnlocked("7");
            firebase.LogIAPPurchased("bag_pack");
            firebase.LogRewardedAdsImpression("DOUBLE_GOLD");
            firebase.LogAchievementUnlocked("ACH2");
            InProcess.Frames(2);
            // The private firebaseInitialized flag is read by reflection because set-up finishes
            // in the background. SpinUntil polls it for up to 30,000 ms, and the test fails if the
            // flag never turns true.
            var initialized = typeof(S_Firebase).GetField("firebaseInitialized", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.True(SpinWait.SpinUntil(() => (bool)initialized.GetValue(firebase), 30000));
            // These two events are logged after set-up, so they print at once, ahead of the
            // replayed backlog.
            firebase.LogAchievementUnlocked("ACH1");
            firebase.LogIAPPurchased("handbag_fasterbox1");
            // Enough frames are stepped for the held events to be replayed before the messaging
            // callbacks run.
            InProcess.Frames(301);
            // The token and the message each go to the service's handlers. The message's title,
            // body, sender, link and each data pair are printed on lines of their own.
            FirebaseMessaging.Receive("token-1");
            FirebaseMessaging.Receive(new FirebaseMessage
            {
                Notification = new FirebaseNotification { Title = "Sale", Body = "Bags half price" }, From = "news",
                Link = new Uri("https://example.com/sale"), Data = { ["bag"] = "7" },
            });
        });
        // Each line is trimmed so that exact-line matches and IndexOf ordering do not depend on
        // indentation or a trailing '\r'.
        var lines = printed.Split('\n').Select(l => l.Trim()).ToList();
        Assert.Contains("Fire Base Initialize FAIL!, fail to log Merger Unlocked Event", lines);
        Assert.True(lines.IndexOf("[firebase] event unlock_achievement_ACH1") < lines.IndexOf("[firebase] event unlock_bag_7"));
        Assert.True(lines.IndexOf("[firebase] event iap_purchased_handbag_fasterbox1") < lines.IndexOf("[firebase] event unlock_bag_7"));
        // Substring(17) strips the 17-character "[firebase] event " prefix. The four names must
        // follow one another in the order they were first logged.
        Assert.Equal(new[] { "unlock_bag_7", "iap_purchased_bag_pack", "rewarded_ads_impression_DOUBLE_GOLD", "unlock_achievement_ACH2" },
            lines.SkipWhile(l => l != "[firebase] event unlock_bag_7").Where(l => l.StartsWith("[firebase] event")).Take(4).Select(l => l.Substring(17)));
        Assert.Contains("Received Registration Token: token-1", lines);
        Assert.Contains("notification title: Sale", lines);
        Assert.Contains("notification body: Bags half price", lines);
        Assert.Contains("from: news", lines);
        Assert.Contains("link: https://example.com/sale", lines);
        // Each data pair prints as "-key: value".
        Assert.Contains("-bag: 7", lines);
        // The service is destroyed and a frame is stepped so that the next test can create its own
        // single copy.
        UnityEngine.Object.Destroy(firebase.gameObject);
        InProcess.Frames(1);
    }

    /// <summary>
    /// The Android and iOS ids are set to the same value, so the test holds on either platform. An
    /// empty id stands for an ad that cannot load.
    /// </summary>
    static AdMobService.Ad Ad(string caseId, string id) => new AdMobService.Ad { caseId = caseId, androidAdId = id, iosAdId = id };

    [Fact]
    public void Ads_banners_show_hide_and_destroy_interstitials_reload_after_a_failure_and_a_rewarded_ad_that_never_loads_times_out()
    {
        // The loading canvas starts inactive so that the rewarded request can be seen switching it
        // on.
        var loading = new GameObject("AdLoading");
        loading.SetActive(false);
        AdMobService ads = null;
        bool notLoaded = false;
        var printed = InProcess.Printed(() =>
        {
            ads = InProcess.Make<AdMobService>("bannerAds", new[] { Ad("TOP", "banner-top") }, "bannerCustomSizes", new[] { new Vector2(-2, -2) },
                "bannerPositions", new[] { AdPosition.Top }, "interstitialAds", new[] { Ad("GOOD", "interstitial-good"), Ad("BAD", "") },
                "rewardedAds", new[] { Ad("NONE", "") }, "adLoadingCanvas", loading);
            // Three frames let the banner and the interstitials start loading before they are
            // used.
            InProcess.Frames(3);
            ads.ShowBanner("TOP");
            ads.HideBanner("TOP");
            ads.DestroyBanner("TOP");
            Assert.True(ads.ShowInterstitialAd("GOOD"));
            // "BAD" has an empty id and never loads, so showing it returns false.
            Assert.False(ads.ShowInterstitialAd("BAD"));
            // "NONE" has an empty id as well. The callback records when the request gives up.
            ads.ShowRewardBasedVideoAd("NONE", (s, e) => notLoaded = true);
            Assert.True(loading.activeSelf);
            // After 140 frames the loading canvas is still up. Twenty frames later it is gone and
            // the callback has fired, which is the time-out.
            InProcess.Frames(140);
            Assert.True(loading.activeSelf);
            InProcess.Frames(20);
        });
        Assert.Contains("[ads] banner banner-top shown", printed);
        Assert.Contains("[ads] banner banner-top hidden", printed);
        Assert.Contains("[ads] banner banner-top destroyed", printed);
        Assert.Contains("[ads] interstitial interstitial-good shown", printed);
        Assert.Contains("Interstitial closed : GOOD", printed);
        // Splitting yields more than three pieces only if the failure text occurs at least three
        // times, so the failed interstitial keeps being reloaded.
        Assert.True(printed.Split("Interstitial load fail : Invalid ad unit id").Length > 3);
        // The double space is where the empty ad id is printed.
        Assert.Contains("[ads] interstitial  destroyed", printed);
        Assert.False(loading.activeSelf);
        Assert.True(notLoaded);
        UnityEngine.Object.Destroy(ads.gameObject);
        InProcess.Frames(1);
    }

    [Fact]
    public void A_second_copy_of_a_lasting_service_destroys_itself()
    {
        // Twice adds two copies of T on separate objects. After one frame the second copy must be
        // gone (Unity's == treats a destroyed component as null), and the static instance must be
        // set.
        void Twice<T>(Func<T> instance) where T : MonoBehaviour
        {
            var first = new GameObject("First").AddComponent<T>();
            var second = new GameObject("Second").AddComponent<T>();
            InProcess.Frames(1);
            Assert.True(second == null);
            Assert.True(instance() != null);
            // When the first copy became the instance, it is destroyed so that no extra service is
            // left for later tests.
            if (instance() == first) UnityEngine.Object.Destroy(first.gameObject);
        }
        Twice(() => S_Facebook.Instance);
        Twice(() => S_Firebase.Instance);
        Twice(() => PurchasingEventHandler.Instance);
        Twice(() => Purchaser.Instance);
        // Two frames let the pending destroys finish.
        InProcess.Frames(2);
    }

    [Fact]
    public void Database_look_ups_past_their_ends_give_the_last_entry_or_nothing()
    {
        // Levels in "Mergers" go up to 39: asking for 40 returns that last entry and asking for 0
        // returns null. The asserted pairs (6 gives 3, 39 gives 36, merger 2 purchase-unlocks at
        // 5) show unlock levels three above merger levels, and -1 means nothing is available.
        var mergers = InProcess.Make<MergerDatabase>("jsonDataFileName", "Mergers");
        Assert.Equal(39, mergers.GetMergerByLevel(40).level);
        Assert.Null(mergers.GetMergerByLevel(0));
        Assert.Equal(39, mergers.GetMergerByUnlockedLevel(40).level);
        Assert.Equal(36, mergers.GetMergerByUnlockedLevel(39).level);
        Assert.Equal(3, mergers.GetMergerByUnlockedLevel(6).level);
        Assert.Null(mergers.GetMergerByUnlockedLevel(0));
        Assert.Equal(-1, mergers.GetHighestAvailableMergerLevelToPurchase(0));
        Assert.Equal(5, mergers.GetMergerPurchaseUnlockLevel(2));
        Assert.Equal(-1, mergers.GetMergerPurchaseUnlockLevel(40));
        // This fresh copy caps every unlock level at 39, which checks that an exact match at the
        // top returns merger 39 rather than 36.
        var capped = InProcess.Make<MergerDatabase>("jsonDataFileName", "Mergers");
        foreach (var merger in capped.datas) merger.unlockLevel = Math.Min(merger.unlockLevel, 39);
        Assert.Equal(39, capped.GetMergerByUnlockedLevel(39).level);

        var cameras = InProcess.Make<CameraPositionDatabase>("jsonDataFileName", "CameraPositions");
        // Index 36 is the last entry. Any level past it returns that same data object for every
        // screen shape, since Assert.Same compares references.
        Assert.Same(cameras.datas[36].data_16_9, cameras.GetCameraPositionData_16_9(50));
        Assert.Same(cameras.datas[36].data_19_5_9, cameras.GetCameraPositionData_19_5_9(50));
        Assert.Same(cameras.datas[36].data_4_3, cameras.GetCameraPositionData_4_3(50));
        Assert.Equal(new Vector3(0, -1.3f, -10), cameras.GetCameraPositionData_4_3(1).pos);
        Assert.Null(cameras.GetCameraPositionData_19_5_9(0));

        // A missing data file leaves datas null and does not throw.
        var none = InProcess.Make<MergerDatabase>("jsonDataFileName", "Missing");
        Assert.Null(none.datas);
    }
}
