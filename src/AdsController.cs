/*
 * Wraps the Appodeal SDK for interstitial, banner and rewarded video ads, and throttles rewarded
 * videos with a counter and a timestamp kept in ObscuredPrefs. ShowVideo counts each video it
 * starts and records the time. Once the counter reaches the cap, IsReady refuses further videos
 * until the interval has passed since the last recorded time, then resets both values. While the
 * controller is enabled, each TimeManager.onTimeMidleUpdate tick re-runs IsReady and broadcasts
 * the result through onVideoAvailableChanged.
 */
using System;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;

public class AdsController : SingletonMonoBehaviour<AdsController>
{
    /// <summary>
    /// Number of counted videos after which IsReady refuses until the interval has passed.
    /// </summary>
    private const int ADS_LIMIT_MAX = 10;
    /// <summary>
    /// Cool-down in seconds, measured from LastAdsLimit, before the counter is reset.
    /// </summary>
    private const int ADS_LIMIT_INTERVAL = 10;

    public static bool IsShowAds
    {
        get
        {
            return ObscuredPrefs.GetBool("is_show_ads", true);
        }
        set
        {
            ObscuredPrefs.SetBool("is_show_ads", value);
        }
    }
    /// <summary>
    /// Number of ads shown
    /// </summary>
    public static int AdsLimitCount
    {
        get
        {
            return ObscuredPrefs.GetInt("ads_limit_count", 0);
        }
        set
        {
            ObscuredPrefs.SetInt("ads_limit_count", value);
        }
    }
    /// <summary>
    /// The last time an ad was shown
    /// </summary>
    public static DateTime LastAdsLimit
    {
        get
        {
            // When nothing is stored, the default is the current time, so the elapsed time reads
            // as roughly zero.
            return new DateTime(ObscuredPrefs.GetLong("last_ads_limit", DateTime.UtcNow.Ticks));
        }
        set
        {
            ObscuredPrefs.SetLong("last_ads_limit", value.Ticks);
        }
    }

    /// <summary>
    /// Initialized with an empty delegate so it can be invoked without a null check, even with no
    /// subscribers.
    /// </summary>
    public static event Action<bool> onVideoAvailableChanged = delegate { };

    public bool IsAvailablePauseAds { get; set; }

    private void OnEnable()
    {
        // Subscribed only while enabled and balanced by the unsubscribe in OnDisable, so a
        // disabled controller stops receiving ticks.
        TimeManager.onTimeMidleUpdate += OnCheckAdsReady;
    }

    private void OnDisable()
    {
        TimeManager.onTimeMidleUpdate -= OnCheckAdsReady;
    }

    private void OnCheckAdsReady()
    {
        // IsReady may reset the counter as a side effect, so the throttle can clear on a tick even
        // when no video is requested.
        onVideoAvailableChanged(IsReady());
    }

    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// Initialize the ads SDK
    /// </summary>
    /// <param name="key">Application key</param>
    public void Init(string key)
    {
        IsAvailablePauseAds = false;

        Appodeal.setLogLevel(Appodeal.LogLevel.None);
        Appodeal.disableNetwork("yandex");
        // The SDK flags are combined with bitwise OR, so a single initialize call covers both
        // interstitial and rewarded video.
        Appodeal.initialize(key, Appodeal.INTERSTITIAL | Appodeal.REWARDED_VIDEO);
    }

    /// <summary>
    /// check if ads are available to show
    /// </summary>
    /// <returns>A value indicating whether available or not.</returns>
    public bool IsReady()
    {
        // Example: with the counter at 10 and the last video 4 seconds ago, the call returns
        // false. At 12 seconds, the counter drops to 0, the timestamp becomes now, and the result
        // falls through to whether a rewarded video is loaded.
        if (AdsLimitCount >= ADS_LIMIT_MAX)
        {
            if (DateTime.UtcNow.Subtract(LastAdsLimit).TotalSeconds >= ADS_LIMIT_INTERVAL)
            {
                AdsLimitCount = 0;
                LastAdsLimit = DateTime.UtcNow;
            }
            else
            {
                return false;
            }
        }

        // Below the cap, availability depends only on the SDK having a rewarded video loaded.
        return Appodeal.isLoaded(Appodeal.REWARDED_VIDEO);
    }

    /// <summary>
    /// Show interstitial ad
    /// </summary>
    public void ShowInterstitial()
    {
        IsAvailablePauseAds = false;

        Appodeal.show(Appodeal.INTERSTITIAL);
    }

    /// <summary>
    /// Show banner ad
    /// </summary>
    public void ShowBanner()
    {
        Appodeal.show(Appodeal.BANNER_BOTTOM);
    }

    /// <summary>
    /// Hide banner ad
    /// </summary>
    public void HideBanner()
    {
        Appodeal.hide(Appodeal.BANNER);
    }

    /// <summary>
    /// Show video ad
    /// </summary>
    /// <param name="completeVideoEvent">Called with whether the video was watched to the end.</param>
    public void ShowVideo(Action<bool> completeVideoEvent)
    {
        if (IsReady())
        {
            // The count and time are recorded before the video is shown, so a started video counts
            // toward the cap whether or not it is watched.
            AdsLimitCount++;
            LastAdsLimit = DateTime.UtcNow;
            IsAvailablePauseAds = false;

            // A new listener is created for each call: finishing the video reports true to the
            // caller's callback, and closing it reports false.
            var nonSkippableVideoAdListener = new NonSkippableVideoAdListener();
            nonSkippableVideoAdListener.nonSkippableVideoFinished += () =>
            {
                if (completeVideoEvent != null)
                {
                    completeVideoEvent(true);
                }
            };
            nonSkippableVideoAdListener.nonSkippableVideoClosed += () =>
            {
                if (completeVideoEvent != null)
                {
                    completeVideoEvent(false);
                }
            };

            Appodeal.setNonSkippableVideoCallbacks(nonSkippableVideoAdListener);
            Appodeal.show(Appodeal.REWARDED_VIDEO);
        }
        else
        {
            // When no video is ready, the callback still runs at once with false, so the caller
            // hears back without waiting on the SDK.
            if (completeVideoEvent != null)
            {
                completeVideoEvent(false);
            }
        }
    }
}
