using System;
using UnityEngine;
using GoogleMobileAds.Api;

/// <summary>
/// Google Mobile Ads: the optional bottom banner and the rewarded video that gates the wheel, the
/// free tower and the idle double. SDK events are acted on in the next Update, on the main thread.
/// </summary>
public class AdvertManager : MonoBehaviour
{
    // Google's public sample units, which always serve test ads; used in test mode.
    private const string TestBannerUnitId = "ca-app-pub-3940256099942544/6300978111";
    private const string TestRewardedUnitId = "ca-app-pub-3940256099942544/5224354917";

    public string BannerUnitId;
    public string RewardedUnitId;
    /// <summary>
    /// Seconds after a failed rewarded load before a load point may try again (unless forced).
    /// </summary>
    public float RetryDelay = 30f;

    private static bool initialiseRequested = false;
    private static volatile bool initialised = false;
    private static bool testMode = false;

    // Banner.
    private BannerView banner;
    private bool bannerEnabled;
    private volatile bool bannerLoaded;

    // Rewarded video.
    private RewardedAd rewardedAd;
    private float rewardFailTime = -1f;
    private Action<bool> rewardCallback;
    private volatile bool rewardLoadFailed;
    private volatile bool rewardEarned;
    private volatile bool rewardClosed;

    /// <summary>
    /// Developer switch: while off, no rewarded ad reports ready.
    /// </summary>
    public bool EnableReward { get; set; } = true;

    public bool RewardReady
    {
        get { return EnableReward && rewardCallback == null && rewardedAd != null && rewardedAd.IsLoaded(); }
    }

    public bool BannerVisible { get { return banner != null && bannerLoaded; } }

    /// <summary>
    /// The banner's height in dp, 0 while no banner shows.
    /// </summary>
    public float BannerHeight { get { return BannerVisible ? AdSize.Banner.Height : 0f; } }

    /// <summary>
    /// Splash preload, spread over frames: step 0 starts the SDK. Later calls do nothing.
    /// </summary>
    public static void PreloadStep(int step)
    {
        if (step == 0 && !initialiseRequested)
        {
            initialiseRequested = true;
            MobileAds.Initialize(status => { initialised = true; });
        }
    }

    public static void ToggleTestMode()
    {
        testMode = !testMode;
    }

    public static bool GetTestMode()
    {
        return testMode;
    }

    public void Start()
    {
        // Without the splash nobody started the SDK.
        PreloadStep(0);
    }

    public void SetBannerEnabled(bool enable)
    {
        bannerEnabled = enable;
        if (!enable && banner != null)
        {
            banner.Destroy();
            banner = null;
            bannerLoaded = false;
        }
    }

    /// <summary>
    /// A quiet moment in which loading may cause a hitch: a rewarded load that failed is retried,
    /// once RetryDelay has passed or when forced. Returns true when a load was started.
    /// </summary>
    public bool NotifyLoadPoint(bool force)
    {
        if (!initialised || rewardedAd != null || rewardCallback != null)
        {
            return false;
        }
        if (!force && Time.time - rewardFailTime < RetryDelay)
        {
            return false;
        }
        RequestRewarded();
        return true;
    }

    /// <summary>
    /// Plays the rewarded video; onResult gets true when it was watched to the end, false when it
    /// was closed early, failed to show or none was ready.
    /// </summary>
    public void ShowRewardedAd(Action<bool> onResult)
    {
        if (!RewardReady)
        {
            onResult(false);
            return;
        }

        rewardCallback = onResult;
        rewardEarned = false;
        rewardClosed = false;
        rewardedAd.Show();
    }

    public void Update()
    {
        if (!initialised)
        {
            return;
        }

        if (bannerEnabled && banner == null)
        {
            RequestBanner();
        }

        if (rewardLoadFailed)
        {
            rewardLoadFailed = false;
            rewardedAd = null;
            rewardFailTime = Time.time;
        }

        if (rewardClosed)
        {
            rewardClosed = false;
            Action<bool> callback = rewardCallback;
            bool earned = rewardEarned;
            rewardCallback = null;
            rewardEarned = false;
            rewardedAd = null;

            if (callback != null)
            {
                callback(earned);
            }
        }

        // The first ad, and the next one after each show; failed loads wait for a load point.
        if (rewardedAd == null && rewardFailTime < 0f && rewardCallback == null)
        {
            RequestRewarded();
        }
    }

    public void OnDestroy()
    {
        if (banner != null)
        {
            banner.Destroy();
            banner = null;
        }
    }

    private void RequestBanner()
    {
        bannerLoaded = false;
        banner = new BannerView(testMode ? TestBannerUnitId : BannerUnitId, AdSize.Banner, AdPosition.Bottom);
        banner.OnAdLoaded += (sender, args) => { bannerLoaded = true; };
        banner.LoadAd(new AdRequest.Builder().Build());
    }

    private void RequestRewarded()
    {
        rewardFailTime = -1f;
        rewardedAd = new RewardedAd(testMode ? TestRewardedUnitId : RewardedUnitId);
        rewardedAd.OnAdFailedToLoad += (sender, args) =>
        {
            Debug.Log("Rewarded ad failed to load: " + args.Message);
            rewardLoadFailed = true;
        };
        rewardedAd.OnUserEarnedReward += (sender, reward) => { rewardEarned = true; };
        rewardedAd.OnAdClosed += (sender, args) => { rewardClosed = true; };
        rewardedAd.OnAdFailedToShow += (sender, args) =>
        {
            Debug.Log("Rewarded ad failed to show: " + args.Message);
            rewardClosed = true;
        };
        rewardedAd.LoadAd(new AdRequest.Builder().Build());
    }
}
