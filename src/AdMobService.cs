/*
 * Creates, loads and displays AdMob banner, interstitial and rewarded ads, each looked up by a
 * case ID string. Awake initialises the SDK first, then builds every banner, interstitial and
 * rewarded instance and starts its load, so the public calls rely on Awake having run. Banners
 * load hidden and are toggled with ShowBanner and HideBanner, and each per-case RewardedAd is
 * recreated after it closes. A second rewarded path drives the shared RewardBasedVideoAd
 * singleton, which holds one ad at a time, through a coroutine that shows a loading canvas and
 * waits a bounded time.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using GoogleMobileAds.Api;

public class AdMobService : MonoBehaviour
{
    const string UNEXPECTED_PLATFORM_ID = "unexpected_platform";
    
    /// <summary>
    /// Used in place of androidAppId when loadTestAd is set.
    /// </summary>
    const string ANDROID_TEST_APP_ID = "ca-app-pub-3940256099942544~3347511713";
    
    const string ANDROID_BANNER_TEST_AD_ID = "ca-app-pub-3940256099942544/6300978111";
    const string ANDROID_INTERSTITIAL_TEST_AD_ID = "ca-app-pub-3940256099942544/1033173712";
    const string ANDROID_REWARDED_TEST_AD_ID = "ca-app-pub-3940256099942544/5224354917";

    const string IOS_TEST_APP_ID = "ca-app-pub-3940256099942544~1458002511";

    const string IOS_BANNER_TEST_AD_ID = "ca-app-pub-3940256099942544/2934735716";
    const string IOS_INTERSTITIAL_TEST_AD_ID = "ca-app-pub-3940256099942544/4411468910";
    const string IOS_REWARDED_TEST_AD_ID = "ca-app-pub-3940256099942544/1712485313";

    /// <summary>
    /// Inspector entry pairing a case ID with its per-platform ad unit IDs; the case ID is the
    /// dictionary key every public method takes.
    /// </summary>
    [Serializable]
    public class Ad
    {
        public string caseId;
        public string androidAdId;
        public string iosAdId;
    }

    [Space(10)]
    [SerializeField] string androidAppId = "INSERT ID!";
    [SerializeField] string iosAppId = "INSERT ID!";

    [Header("Banner")]
    [SerializeField] Ad[] bannerAds = new Ad[] { };
    /// <summary>
    /// Indexed in step with bannerAds, so it needs at least as many entries; any other pair is
    /// truncated to ints and used as a custom width and height.
    /// </summary>
    [Tooltip("(-1,-1) for default size.\n(-2,-2) for smart banner size.")]
    [SerializeField] Vector2[] bannerCustomSizes = new Vector2[] { };
    /// <summary>
    /// Also indexed in step with bannerAds and must be at least as long.
    /// </summary>
    [SerializeField] AdPosition[] bannerPositions = new AdPosition[] { };

    [Header("Interstitial")]
    [SerializeField] Ad[] interstitialAds = new Ad[] { };

    [Header("Rewarded")]
    [SerializeField] Ad[] rewardedAds = new Ad[] { };

    [Space(10)]
    [SerializeField] GameObject adLoadingCanvas;
    
    /// <summary>
    /// Inspector data keyed by case ID, filled in Awake with Add, so a duplicate case ID throws.
    /// </summary>
    Dictionary<string, Ad> interstitialAdDataByCaseId = new Dictionary<string, Ad>();
    Dictionary<string, Ad> rewardedAdDataByCaseId = new Dictionary<string, Ad>();
    /// <summary>
    /// Live SDK instances keyed by case ID; interstitial and rewarded entries are replaced on each
    /// new request.
    /// </summary>
    Dictionary<string, BannerView> bannerAdInstanceByCaseId = new Dictionary<string, BannerView>();
    Dictionary<string, InterstitialAd> interstitialAdInstanceByCaseId = new Dictionary<string, InterstitialAd>();
    Dictionary<string, RewardedAd> rewardedAdInstanceByCaseId = new Dictionary<string, RewardedAd>();

    /// <summary>
    /// Shared singleton used by RequestRewardBasedVideoAd and ShowRewardBasedVideoAd; it holds one
    /// loaded ad whatever the case ID.
    /// </summary>
    RewardBasedVideoAd rewardBasedVideoAd;
    
    /// <summary>
    /// Handle of the running ShowRewardBasedVideoAdCoroutine, kept so a new call can stop it; null
    /// when none is pending.
    /// </summary>
    Coroutine showRewardedAdCorou;
    /// <summary>
    /// Case ID whose ad unit was last loaded into the shared singleton; a different case forces a
    /// fresh load.
    /// </summary>
    string lastRequestedRewardedAdCaseId;
    /// <summary>
    /// Set by the singleton's failure handler and cleared by its load handler and by each new
    /// request.
    /// </summary>
    bool failedToLoad = false;

    /// <summary>
    /// Selects the test IDs instead of inspector IDs; Awake sets it false before anything reads it.
    /// </summary>
    bool loadTestAd = true;

    /// <summary>
    /// Seconds of scaled time a rewarded coroutine waits for a load before giving up.
    /// </summary>
    float rewardedAdMaxLoadingTime = 5f;

    public static AdMobService Instance { get; private set; }

    void Awake()
    {
        // Only the first instance becomes Instance; a later one still runs the rest of Awake and
        // creates its own ads.
        if (Instance == null) Instance = this;

        // Test ad switch
        loadTestAd = false;
        
        MobileAds.SetiOSAppPauseOnBackground(true);

        // Runs before any ad object below is created.
        InitialiseApp();

        // Banners
        for (int i = 0; i < bannerAds.Length; i++)
        {
            Ad ad = bannerAds[i];

            AdSize adSize;
            // Example: (-1,-1) gives the standard banner, (-2,-2) a smart banner, and (320,50) a
            // 320 by 50 custom size.
            if (Equals(bannerCustomSizes[i], new Vector2(-1, -1)))
            {
                adSize = AdSize.Banner;
            }
            else if (Equals(bannerCustomSizes[i], new Vector2(-2, -2)))
            {
                adSize = AdSize.SmartBanner;
            }
            else
            {
                adSize = new AdSize((int)bannerCustomSizes[i].x, (int)bannerCustomSizes[i].y);
            }

            string adId = UNEXPECTED_PLATFORM_ID;

            // Chooses the test banner unit or the entry's Android ID.
            adId = loadTestAd ? ANDROID_BANNER_TEST_AD_ID : ad.androidAdId;

            // Add throws on a duplicate case ID; the banner is created here and then loaded hidden
            // by RequestBanner.
            bannerAdInstanceByCaseId.Add(ad.caseId, new BannerView(adId, adSize, bannerPositions[i]));
            
            RequestBanner(ad.caseId);
        }


        // Interstitials
        foreach (Ad ad in interstitialAds)
        {
            interstitialAdDataByCaseId.Add(ad.caseId, ad);

            RequestInterstitialAd(ad.caseId);
        }


        // Rewarded Videos
        foreach (Ad ad in rewardedAds)
        {
            rewardedAdDataByCaseId.Add(ad.caseId, ad);

            CreateAndLoadRewardedAd(ad.caseId);
        }

        // Created with 'Instance' instead of interfering with 'NewRewardBasedVideoAd'
        rewardBasedVideoAd = RewardBasedVideoAd.Instance;

        rewardBasedVideoAd.OnAdStarted += delegate { MyDebug.Log("Rewarded ad started."); };
        rewardBasedVideoAd.OnAdOpening += delegate { MyDebug.Log("Rewarded ad opening."); };
        // These handlers only flip failedToLoad; their callbacks arrive after
        // RequestRewardBasedVideoAd has already cleared it, so the flag reflects the latest load
        // result.
        rewardBasedVideoAd.OnAdFailedToLoad += delegate (object sender, AdFailedToLoadEventArgs args) {
            MyDebug.Log("Rewarded ad failed to load. " + args.Message);
            failedToLoad = true;
        };
        rewardBasedVideoAd.OnAdLoaded += delegate { MyDebug.Log("Rewarded ad loaded."); failedToLoad = false; };
    }

    void OnDestroy()
    {
        // Releases each banner and interstitial still in the dictionaries; banners passed to
        // DestroyBanner were already removed.
        foreach (KeyValuePair<string, BannerView> detailObject in bannerAdInstanceByCaseId)
        {
            detailObject.Value.Destroy();
        }
        
        foreach (KeyValuePair<string, InterstitialAd> detailObject in interstitialAdInstanceByCaseId)
        {
            detailObject.Value.Destroy();
        }
    }

    private void InitialiseApp()
    {
        string appId = loadTestAd ? ANDROID_TEST_APP_ID : androidAppId;
        
        MobileAds.Initialize(appId);
    }
    
    /// <summary>
    /// Builds a fresh InterstitialAd for the case and stores it over any previous one. A failed
    /// load destroys that instance and calls this method again at once, so retries repeat until a
    /// load succeeds; closing only logs, so showing again needs another call here. Throws
    /// KeyNotFoundException for an unknown case ID unless loadTestAd is set.
    /// </summary>
    public void RequestInterstitialAd(string _caseId)
    {
        string adId = loadTestAd ? ANDROID_INTERSTITIAL_TEST_AD_ID : interstitialAdDataByCaseId[_caseId].androidAdId;

        InterstitialAd interstitialAd = new InterstitialAd(adId);

        interstitialAd.OnAdLoaded += delegate {MyDebug.Log("Interstitial load successful: " + _caseId); };
        interstitialAd.OnAdFailedToLoad += delegate(object sender, AdFailedToLoadEventArgs args) {
            MyDebug.Log("Interstitial load fail : " + args.Message);
            interstitialAd.Destroy();
            RequestInterstitialAd(_caseId);
        };
        interstitialAd.OnAdClosed += delegate { MyDebug.Log("Interstitial closed : " + _caseId); };

        AdRequest request = new AdRequest.Builder().Build();
        interstitialAd.LoadAd(request);
        interstitialAdInstanceByCaseId[_caseId] = interstitialAd;
    }

    /// <summary>
    /// Returns true only when the stored instance had finished loading and Show was called; a
    /// missing case or a pending load returns false without requesting anything.
    /// </summary>
    public bool ShowInterstitialAd(string _caseId)
    {
        InterstitialAd instance = GetInterstitialAd(_caseId);

        if (instance == null)
        {
            MyDebug.LogError("Interstitial instance is null : " + _caseId);
            return false;
        }
        

        if (instance.IsLoaded())
        {
            instance.Show();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns null for an unknown case ID instead of throwing.
    /// </summary>
    public InterstitialAd GetInterstitialAd(string _caseId)
    {
        if (interstitialAdInstanceByCaseId.ContainsKey(_caseId))
        {
            return interstitialAdInstanceByCaseId[_caseId];
        }

        return null;
    }

    /// <summary>
    /// Called only from Awake; loads the banner and hides it at once so it stays invisible until
    /// ShowBanner.
    /// </summary>
    private void RequestBanner(string _caseId)
    {
        if (!bannerAdInstanceByCaseId.ContainsKey(_caseId))
        {
            MyDebug.LogError("Banner is not found, case : " + _caseId);
            return;
        }

        BannerView bannerView = bannerAdInstanceByCaseId[_caseId];
        
        // Create an empty ad request.
        AdRequest request = new AdRequest.Builder().Build();

        // Load the banner with the request
        bannerView.LoadAd(request);

        // Initially ADS is hidden
        bannerView.Hide();
    }

    public void ShowBanner(string _caseId)
    {
        if (!bannerAdInstanceByCaseId.ContainsKey(_caseId))
        {
            MyDebug.LogError("Banner is not found : " + _caseId);
            return;
        }

        bannerAdInstanceByCaseId[_caseId].Show();
    }

    public void HideBanner(string _caseId)
    {
        if (!bannerAdInstanceByCaseId.ContainsKey(_caseId))
        {
            MyDebug.LogError("Banner is not found : " + _caseId);
            return;
        }

        bannerAdInstanceByCaseId[_caseId].Hide();
    }

    /// <summary>
    /// After removal, ShowBanner, HideBanner and this method log an error for the case, and
    /// OnDestroy skips it.
    /// </summary>
    public void DestroyBanner(string _caseId)
    {
        if (!bannerAdInstanceByCaseId.ContainsKey(_caseId))
        {
            MyDebug.LogError("Banner is not found : " + _caseId);
            return;
        }

        bannerAdInstanceByCaseId[_caseId].Destroy();
        bannerAdInstanceByCaseId.Remove(_caseId);
    }

    /// <summary>
    /// Creates a new RewardedAd on each call and stores it over any old one. The closed handler
    /// calls this again, so after each show a fresh ad for the same case starts loading. Throws
    /// KeyNotFoundException for an unknown case ID unless loadTestAd is set.
    /// </summary>
    private void CreateAndLoadRewardedAd(string _caseId)
    {
        string adId = loadTestAd ? ANDROID_REWARDED_TEST_AD_ID : rewardedAdDataByCaseId[_caseId].androidAdId;

        RewardedAd ad = new RewardedAd(adId);

        ad.OnAdLoaded += delegate { MyDebug.Log("Rewarded ad loaded : " + _caseId); };
        ad.OnAdClosed += delegate { CreateAndLoadRewardedAd(_caseId); };

        AdRequest request = new AdRequest.Builder().Build();
        ad.LoadAd(request);

        if (rewardedAdInstanceByCaseId.ContainsKey(_caseId))
        {
            rewardedAdInstanceByCaseId[_caseId] = ad;
        }
        else
        {
            rewardedAdInstanceByCaseId.Add(_caseId, ad);
        }
    }


    /// <summary>
    /// Shows the per-case RewardedAd, or reloads it and waits up to rewardedAdMaxLoadingTime before
    /// calling _OnNotLoaded. Time.deltaTime is scaled, so while Time.timeScale is 0 the timer stays
    /// at 0 and the wait ends only when the ad loads. Example at 60 fps: each frame adds about
    /// 0.0167, so the 5 second limit passes after roughly 300 frames.
    /// </summary>
    IEnumerator NewShowRewardBasedVideoAdCoroutine(string _caseId, EventHandler _OnNotLoaded)
    {
        if (!rewardedAdDataByCaseId.ContainsKey(_caseId))
        {
            yield break;
        }

        if (rewardedAdInstanceByCaseId[_caseId].IsLoaded())
        {
            rewardedAdInstanceByCaseId[_caseId].Show();
        }
        else
        {
            adLoadingCanvas.SetActive(true);
            
            // Replaces the pending instance with a new one; the loop below polls that new entry.
            CreateAndLoadRewardedAd(_caseId);

            float timer = 0f;
            while (!rewardedAdInstanceByCaseId[_caseId].IsLoaded())
            {
                timer += Time.deltaTime;

                if (timer > rewardedAdMaxLoadingTime)
                {
                    break;
                }
                
                yield return null;
            }

            adLoadingCanvas.SetActive(false);

            if (rewardedAdInstanceByCaseId[_caseId].IsLoaded())
            {
                rewardedAdInstanceByCaseId[_caseId].Show();
            }
            else
            {
                _OnNotLoaded?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Unlike ShowRewardBasedVideoAd, the coroutine is not tracked, so overlapping calls run side
    /// by side.
    /// </summary>
    public void NewShowRewardBasedVideoAd(string _caseId, EventHandler _OnNotLoaded)
    {
        StartCoroutine(NewShowRewardBasedVideoAdCoroutine(_caseId, _OnNotLoaded));
    }

    public RewardedAd NewGetRewardedAd(string _caseId)
    {
        if (rewardedAdInstanceByCaseId.ContainsKey(_caseId))
        {
            return rewardedAdInstanceByCaseId[_caseId];
        }

        return null;
    }

    /// <summary>
    /// Loads the case's ad unit into the shared singleton, replacing whatever it held for another
    /// case, and clears failedToLoad before the result arrives.
    /// </summary>
    public void RequestRewardBasedVideoAd(string _caseId)
    {
        if (!rewardedAdDataByCaseId.ContainsKey(_caseId))
        {
            MyDebug.LogError("Rewarded is not found, case : " + _caseId);
            return;
        }

        string adId = UNEXPECTED_PLATFORM_ID;

        adId = loadTestAd ? ANDROID_REWARDED_TEST_AD_ID : rewardedAdDataByCaseId[_caseId].androidAdId;

        AdRequest request = new AdRequest.Builder().Build();
        rewardBasedVideoAd.LoadAd(request, adId);

        failedToLoad = false;
    }

    /// <summary>
    /// Stops any earlier show coroutine first, so only the latest request can show the shared ad or
    /// call its _OnNotLoaded.
    /// </summary>
    public void ShowRewardBasedVideoAd(string _caseId, EventHandler _OnNotLoaded)
    {
        if (showRewardedAdCorou != null)
        {
            StopCoroutine(showRewardedAdCorou);
        }

        showRewardedAdCorou = StartCoroutine(ShowRewardBasedVideoAdCoroutine(_caseId, _OnNotLoaded));
    }

    IEnumerator ShowRewardBasedVideoAdCoroutine(string _caseId, EventHandler _OnNotLoaded)
    {
        if (!rewardedAdDataByCaseId.ContainsKey(_caseId))
        {
            MyDebug.Log("CASE ID NOT FUCKING FOUND? : " + _caseId);
            yield break;
        }

        adLoadingCanvas.SetActive(true);

        // The shared ad may hold another case's unit, so a case switch always reloads; the same
        // case reloads only after a failure or while nothing is loaded, and is shown at once when
        // ready.
        if (lastRequestedRewardedAdCaseId != _caseId)
        {
            lastRequestedRewardedAdCaseId = _caseId;
            RequestRewardBasedVideoAd(_caseId);
        }
        else if (failedToLoad || !rewardBasedVideoAd.IsLoaded())
        {
            RequestRewardBasedVideoAd(_caseId);
        }
        else if (rewardBasedVideoAd.IsLoaded())
        {
            rewardBasedVideoAd.Show();
            adLoadingCanvas.SetActive(false);
            showRewardedAdCorou = null;
            yield break;
        }

        // Same scaled-time limit as the per-case coroutine.
        float timer = 0f;
        while (!rewardBasedVideoAd.IsLoaded())
        {
            timer += Time.deltaTime;

            if (timer > rewardedAdMaxLoadingTime)
            {
                break;
            }
            
            yield return null;
        }

        adLoadingCanvas.SetActive(false);

        if (rewardBasedVideoAd.IsLoaded())
        {
            rewardBasedVideoAd.Show();
        }
        else
        {
            _OnNotLoaded?.Invoke(this, EventArgs.Empty);
        }

        // Cleared at every exit so a null handle means no show is pending.
        showRewardedAdCorou = null;
    }

    /// <summary>
    /// Returns the shared singleton assigned in Awake; null before Awake has run.
    /// </summary>
    public RewardBasedVideoAd GetRewardedAd()
    {
        return rewardBasedVideoAd;
    }
}
