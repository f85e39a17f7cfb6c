/*
 * Caches ads from several ad SDKs at startup, then shows a randomly chosen ready ad every 60
 * seconds. SDK callbacks (Chartboost events, AppLovin event strings, AdColony availability and the
 * StartApp listener) call the static onAdsCacheDone delegate, which adds that network to
 * listOfAds. Close callbacks call onAdsDisplayDone, which removes it. Start caches every network
 * first, then ShowAllVideoAdds schedules VideoAdds and polls each second until a Chartboost
 * interstitial can be shown. Only the AppLovin and the two Chartboost close callbacks remove an
 * entry from the list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Networks that can appear in listOfAds; VideoAdds picks among them at random.
/// </summary>
public enum AdsTypes { ADCOLONY, APPLOVIN, CBINTERSTITIAL, CBVIDEO, STARTAPP }

public class AdsHandler : MonoBehaviour {

    private const string AppLovin_SDK_Key = "YOUR_APPLOVIN_SDK_KEY";
    
    /// <summary>
    /// Passed as the first argument of AdColony.Configure in Initialize.
    /// </summary>
    private const string App_Version_Colony = "version:1.0,store:google";
    private const string App_ID_Colony = "YOUR_ADCOLONY_APP_ID";
    private const string Zone_ID_Colony = "YOUR_ADCOLONY_ZONE_ID";

    /// <summary>
    /// Static, so it is shared across instances and scene loads; the first VideoAdds call clears
    /// it, after which ShowAllVideoAdds does nothing.
    /// </summary>
    private static bool isGameStarted = true;
    /// <summary>
    /// Set by the Chartboost cache callbacks and cleared on load failure or close; CBCache only
    /// requests formats whose flag is false.
    /// </summary>
    private bool isCBInterstialLoaded;
    private bool isCBVideoLoaded;

    public static AdsHandler instance;
    /// <summary>
    /// Networks with an ad believed ready; AdsCacheDone keeps each network in it at most once.
    /// </summary>
    private List<AdsTypes> listOfAds = new List<AdsTypes>();

    /// <summary>
    /// Static so the nested StartApp listener classes, which hold no reference to this component,
    /// can report into it; OnEnable attaches this instance's handlers.
    /// </summary>
    private static Action<AdsTypes> onAdsCacheDone;
    private static Action<AdsTypes> onAdsDisplayDone;

    private AdListenerImplementation adListener = new AdListenerImplementation();
    private DisplayListenerImplementation displayListener = new DisplayListenerImplementation();

    public static AdsHandler GetInstance ()
    {
        if (instance == null) 
        {
            // Requires a scene object named AdsHandlerObject carrying this component.
            instance = (GameObject.Find ("AdsHandlerObject")).GetComponent <AdsHandler> ();
        }
        return instance;
    }

    private void OnEnable () 
    {
        ChartboostSDK.Chartboost.didFailToLoadInterstitial += didFailToLoadInterstitial;
        ChartboostSDK.Chartboost.didCloseInterstitial += didCloseInterstitial;
        ChartboostSDK.Chartboost.didCacheInterstitial += didCacheInterstitial;

        ChartboostSDK.Chartboost.didFailToLoadRewardedVideo += didFailToLoadRewardedVideo;
        ChartboostSDK.Chartboost.didCloseRewardedVideo += didCloseRewardedVideo;
        ChartboostSDK.Chartboost.didCacheRewardedVideo += didCacheRewardedVideo;

        onAdsCacheDone += AdsCacheDone;
        onAdsDisplayDone += AdsDisplayDone;
    }

    /// <summary>
    /// Mirrors OnEnable exactly, so re-enabling the component does not attach every handler twice.
    /// </summary>
    private void OnDisable () 
    {
        ChartboostSDK.Chartboost.didFailToLoadInterstitial -= didFailToLoadInterstitial;
        ChartboostSDK.Chartboost.didCloseInterstitial -= didCloseInterstitial;
        ChartboostSDK.Chartboost.didCacheInterstitial -= didCacheInterstitial;

        ChartboostSDK.Chartboost.didFailToLoadRewardedVideo -= didFailToLoadRewardedVideo;
        ChartboostSDK.Chartboost.didCloseRewardedVideo -= didCloseRewardedVideo;
        ChartboostSDK.Chartboost.didCacheRewardedVideo -= didCacheRewardedVideo;

        onAdsCacheDone -= AdsCacheDone;
        onAdsDisplayDone -= AdsDisplayDone;
    }

    // Use this for initialization
    void Start () 
    {
        // Requests caching on all networks before ShowAllVideoAdds starts picking from listOfAds.
        CBCache ();
        ApplovinCache ();
        Initialize ();
        StartAPP ();

        ShowAllVideoAdds ();

        // Keeps the screen from dimming while the app runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    private void AdsCacheDone (AdsTypes myAdsTypes)
    {
        if (!listOfAds.Contains (myAdsTypes)) 
        {
            listOfAds.Add (myAdsTypes);
        }
    }

    private void AdsDisplayDone (AdsTypes myAdsTypes)
    {
        if (listOfAds.Contains (myAdsTypes)) 
        {
            // After removal VideoAdds cannot pick this network again until its next cache callback
            // adds it back.
            listOfAds.Remove (myAdsTypes);
        }
    }

    #region StartAPP

    private void StartAPP () 
    {
        StartApp.StartAppWrapper.init ();
        // adListener.onReceiveAd adds STARTAPP to listOfAds once an ad arrives.
        StartApp.StartAppWrapper.loadAd (adListener);
    }

    public void StartAppDisplay () 
    {
        StartApp.StartAppWrapper.showAd (displayListener);
    }

    #endregion

    #region AppLovin

    private void ApplovinCache () 
    {
        AppLovin.SetSdkKey (AppLovin_SDK_Key);
        AppLovin.InitializeSdk ();
        AppLovin.PreloadInterstitial ();
        AppLovin.HasPreloadedInterstitial ();
        // Registers this GameObject by name as the receiver of AppLovin event messages, which are
        // handled by onAppLovinEventReceived.
        AppLovin.SetUnityAdListener (gameObject.name);
    }

    /// <summary>
    /// Matches events by substring. On HIDDENINTER it removes APPLOVIN and preloads again, so the
    /// next LOADEDINTER puts it back in the list.
    /// </summary>
    private void onAppLovinEventReceived(string ev)
    {
        if (ev.Contains("DISPLAYEDINTER")) 
        {
        }
        else if (ev.Contains("HIDDENINTER")) 
        {
            onAdsDisplayDone (AdsTypes.APPLOVIN);
            AppLovin.PreloadInterstitial ();
        }
        else if (ev.Contains ("LOADEDINTER")) 
        {
            onAdsCacheDone (AdsTypes.APPLOVIN);
        }
        else if (string.Equals(ev, "LOADINTERFAILED"))
        {
        }
    }

    #endregion

    #region ChartBoost

    private void CBCache () 
    {
        if (!isCBInterstialLoaded) 
        {
            ChartboostSDK.Chartboost.cacheInterstitial (ChartboostSDK.CBLocation.Default);
        }

        if (!isCBVideoLoaded) 
        {
            ChartboostSDK.Chartboost.cacheRewardedVideo (ChartboostSDK.CBLocation.Default);
        }
    }

    private void didFailToLoadInterstitial (ChartboostSDK.CBLocation location, ChartboostSDK.CBImpressionError error) 
    {
        isCBInterstialLoaded = false;
    }

    private void didCloseInterstitial (ChartboostSDK.CBLocation location) 
    {
        // Removes the entry, clears the flag and requests a new cache, so the next
        // didCacheInterstitial makes the interstitial available again.
        onAdsDisplayDone (AdsTypes.CBINTERSTITIAL);
        isCBInterstialLoaded = false;
        CBCache ();
    }

    private void didCacheInterstitial (ChartboostSDK.CBLocation location) 
    {
        onAdsCacheDone (AdsTypes.CBINTERSTITIAL);
        isCBInterstialLoaded = true;
    }

    private void didFailToLoadRewardedVideo (ChartboostSDK.CBLocation location, ChartboostSDK.CBImpressionError error) 
    {
        isCBVideoLoaded = false;
    }

    private void didCloseRewardedVideo (ChartboostSDK.CBLocation location) 
    {
        onAdsDisplayDone (AdsTypes.CBVIDEO);
        isCBVideoLoaded = false;
        CBCache ();
    }

    private void didCacheRewardedVideo (ChartboostSDK.CBLocation location) 
    {

        onAdsCacheDone (AdsTypes.CBVIDEO);
        isCBVideoLoaded = true;
    }

    /// <summary>
    /// Polled once per second by ShowChartBoost; the first call that finds an interstitial loaded
    /// shows it and stops the polling.
    /// </summary>
    private void Show_CB_Interstitial () 
    {
        if (isCBInterstialLoaded) 
        {
            ChartboostSDK.Chartboost.showInterstitial (ChartboostSDK.CBLocation.Default);
            CancelInvoke ("Show_CB_Interstitial");
        }
    }

    private void Show_CB_Video () 
    {
        if (isCBVideoLoaded) 
        {
            ChartboostSDK.Chartboost.showRewardedVideo (ChartboostSDK.CBLocation.Default);
        }
    }

    private void Show_AppLovin () 
    {
        if (AppLovin.HasPreloadedInterstitial ()) 
        {
            AppLovin.ShowInterstitial ();
        }
    }

    #endregion

    #region Adcolony

    private void Initialize () 
    {
        // Callbacks are assigned before Configure so availability changes after configuration
        // reach AdColonyCache.
        AdColony.OnVideoFinished = OnVideoFinished;
        AdColony.OnAdAvailabilityChange = AdColonyCache;
        AdColony.Configure(App_Version_Colony, App_ID_Colony, new string[] { Zone_ID_Colony });
    }

    private void PlayAVideo () 
    {
        if (AdColony.IsVideoAvailable (Zone_ID_Colony)) 
        {
            AdColony.ShowVideoAd (Zone_ID_Colony);
        }
        else 
        {
            Debug.Log ("Video Not Available");
        }
    }

    private void AdColonyCache (bool isCache, string zone) 
    {
        // Accepts only a ready state for a zone string containing the configured zone ID; nothing
        // is removed when availability becomes false.
        if (isCache && zone.Contains (Zone_ID_Colony)) 
        {
            onAdsCacheDone (AdsTypes.ADCOLONY);
        }
    }

    private void OnVideoFinished (bool ad_was_shown) 
    {
        Debug.Log ("On Video Finished");
    }

    #endregion

    public void ShowAllVideoAdds () 
    {
        if (isGameStarted) 
        {
            // Cancelling first keeps repeated calls from stacking extra VideoAdds schedules.
            CancelInvoke ("VideoAdds");
            // Runs VideoAdds right away, then every 60 seconds.
            InvokeRepeating ("VideoAdds", 0, 60);
            ShowChartBoost ();
        }
    }

    private void ShowChartBoost () 
    {
        // When no interstitial is cached yet, polls Show_CB_Interstitial every second until one
        // is.
        if (!isCBInterstialLoaded) 
        {
            InvokeRepeating ("Show_CB_Interstitial", 0, 1);
        }
        else 
        {
            CancelInvoke ("Show_CB_Interstitial");
            Show_CB_Interstitial ();
        }
    }

    public void VideoAdds () 
    {
        // Clears the static flag, so any later ShowAllVideoAdds call does nothing.
        isGameStarted = false;

        if (listOfAds.Count > 0) 
        {
            // The integer Range excludes its upper bound: with three entries it returns 0, 1 or 2.
            // Each case checks readiness again, and the chosen entry stays in the list until its
            // close callback runs.
            switch (listOfAds [UnityEngine.Random.Range(0, listOfAds.Count)]) 
            {
            case AdsTypes.ADCOLONY:
                if (AdColony.IsVideoAvailable (Zone_ID_Colony)) 
                {
                    AdColony.ShowVideoAd (Zone_ID_Colony);
                }
                break;
            case AdsTypes.APPLOVIN:
                {
                    if (AppLovin.HasPreloadedInterstitial ()) 
                    {
                        AppLovin.ShowInterstitial ();
                    }
                    break;
                }
            case AdsTypes.CBINTERSTITIAL:
                if (isCBInterstialLoaded) 
                {
                    ChartboostSDK.Chartboost.showInterstitial (ChartboostSDK.CBLocation.Default);
                }
                break;
            case AdsTypes.CBVIDEO:
                {
                    if (isCBVideoLoaded) 
                    {
                        ChartboostSDK.Chartboost.showRewardedVideo (ChartboostSDK.CBLocation.Default);
                    }
                }
                break;
            case AdsTypes.STARTAPP:
                // Shown without a readiness check; STARTAPP enters the list only through
                // onReceiveAd.
                StartApp.StartAppWrapper.showAd (displayListener);
                break;
            default:
                break;
            }
        }
	}

    public class AdListenerImplementation:StartApp.StartAppWrapper.AdEventListener {

        public void onReceiveAd () 
        {
            onAdsCacheDone (AdsTypes.STARTAPP);
        }

        public void onFailedToReceiveAd ()
        {
        }
    }

    /// <summary>
    /// All handlers are empty, so STARTAPP stays in listOfAds after its ad is hidden.
    /// </summary>
    public class DisplayListenerImplementation:StartApp.StartAppWrapper.AdDisplayListener {

        public void adHidden()
        {
        }
        public void adDisplayed()
        {
        }
        public void adClicked()
        {
        }
    }
}
