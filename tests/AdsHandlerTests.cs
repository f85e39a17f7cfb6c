/*
 * Tests AdsHandler against the stubbed engine and ad networks. The constructor loads the scene
 * through Program.BuildScene, and Play moves Host forward in one-second frames. The checks read
 * either the console lines captured in output or the handler's private listOfAds through
 * reflection. Answers queued with Host.Later in one frame run in the next, so a request made when
 * Start runs in the first frame is answered in the second.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ChartboostSDK;
using UnityEngine;
using Xunit;
using static AdsTypes;

// One class, so that xunit runs these tests one at a time: the scripts' and the stand-ins' state is static.
// Each test starts as a new launch of the game, and its frames are counted from that start.
public class AdsHandlerTests : IDisposable
{
    private readonly StringWriter output = new StringWriter ();
    private GameObject adsHandlerObject;
    private readonly AdsHandler adsHandler;

    public AdsHandlerTests ()
    {
        // AdsHandler's static isGameStarted and instance outlive the previous test's object, so
        // they are set before the load, whose AddComponent runs Awake and OnEnable at once.
        typeof (AdsHandler).GetField ("isGameStarted", BindingFlags.NonPublic | BindingFlags.Static).SetValue (null, true);
        AdsHandler.instance = null;
        Console.SetOut (output);
        Host.LoadScene (() => adsHandlerObject = Program.BuildScene ());
        adsHandler = adsHandlerObject.GetComponent<AdsHandler> ();
    }

    // The networks answer the last requests while the handler lives, then the object goes, so that the next test starts clean.
    public void Dispose ()
    {
        Play (2);
        UnityEngine.Object.Destroy (adsHandlerObject);
        Play (1);
    }

    [Fact]
    public void StartUpAsksEveryNetworkAndKeepsTheScreenOn ()
    {
        Screen.sleepTimeout = 0;
        Play (2);
        // -1 is SleepTimeout.NeverSleep; setting 0 first keeps a value left by an earlier test
        // from passing the check.
        Assert.Equal (-1, Screen.sleepTimeout);
        Assert.Equal (new[] { ADCOLONY, APPLOVIN, CBINTERSTITIAL, CBVIDEO, STARTAPP }, Ready (adsHandler).OrderBy (type => type));
    }

    [Fact]
    public void FirstStartShowsTheChartboostInterstitialOnceAsSoonAsItIsCached ()
    {
        Play (2);
        Assert.Empty (Shown ());
        Play (1);
        // Nothing shows in the first two frames, while the requests are made and answered; the
        // show is logged during the third.
        Assert.EndsWith ("Chartboost: interstitial shown", Assert.Single (Shown ()));
        Play (50);
        Assert.Single (Shown ());
    }

    [Fact]
    public void EveryMinuteOneReadyAdIsShown ()
    {
        Play (60);
        // After 60 frames Host.time is 60; clearing the log here counts only the shows from the
        // frame at time 60 onward, and the next one is expected in the frame at time 120.
        output.GetStringBuilder ().Clear ();
        Play (1);
        Assert.Single (Shown ());
        Play (59);
        Assert.Single (Shown ());
        Play (1);
        Assert.Equal (2, Shown ().Count ());
    }

    [Fact]
    public void AClosedAdLeavesTheListAndItsNetworkLoadsTheNext ()
    {
        Play (3);
        Chartboost.showRewardedVideo (CBLocation.Default);
        AppLovin.ShowInterstitial ();
        Play (1);
        // The Chartboost interstitial, shown by the first start in the third frame, closes in the
        // same frame as these two, so three types leave the list; the reloads are answered a frame
        // later.
        Assert.Equal (new[] { ADCOLONY, STARTAPP }, Ready (adsHandler).OrderBy (type => type));
        Play (1);
        Assert.Equal (5, Ready (adsHandler).Count);
    }

    [Fact]
    public void StartAppDisplayShowsAStartAppAd ()
    {
        adsHandler.StartAppDisplay ();
        Assert.EndsWith ("StartApp: ad shown", Assert.Single (Shown ()));
    }

    [Fact]
    public void GetInstanceFindsTheHandlerOnAdsHandlerObject ()
    {
        Assert.Same (adsHandler, AdsHandler.GetInstance ());
    }

    [Fact]
    public void ASceneLoadKeepsTheFirstObjectAndDestroysTheDuplicate ()
    {
        Play (2);
        GameObject duplicate = null;
        Host.LoadScene (() => duplicate = Program.BuildScene ());
        Play (3);
        // Object's bool conversion is false for a destroyed object; the stub's Destroy leaves the
        // components list in place, so GetComponent still reaches the duplicate's handler.
        Assert.False (duplicate);
        Assert.Same (adsHandlerObject, GameObject.Find ("AdsHandlerObject"));
        Assert.Empty (Ready (duplicate.GetComponent<AdsHandler> ()));
        Assert.Contains (CBINTERSTITIAL, Ready (adsHandler));
    }

    [Fact]
    public void FailureReportsLeaveTheirTypeOffTheList ()
    {
        Play (1);
        // Calling these delegates directly throws if the handler has not assigned them; after one
        // frame no load has been answered, so the list starts empty.
        Chartboost.didFailToLoadInterstitial (CBLocation.Default, new CBImpressionError ());
        Chartboost.didFailToLoadRewardedVideo (CBLocation.Default, new CBImpressionError ());
        adsHandlerObject.SendMessage ("onAppLovinEventReceived", "LOADINTERFAILED");
        new AdsHandler.AdListenerImplementation ().onFailedToReceiveAd ();
        AdColony.OnAdAvailabilityChange (true, "ANOTHER_ZONE_ID");
        Assert.Empty (Ready (adsHandler));
    }

    [Fact]
    public void NothingIsShownWithNothingReadyNorByShowAllVideoAddsAfterTheFirstStart ()
    {
        // The first frame plays the rotation before any network has answered.
        Play (1);
        Assert.Empty (Shown ());
        Play (4);
        output.GetStringBuilder ().Clear ();
        adsHandler.ShowAllVideoAdds ();
        Play (1);
        Assert.Empty (Shown ());
    }

    private static void Play (int seconds)
    {
        for (var second = 0; second < seconds; second++)
        {
            Host.Frame (1);
        }
    }

    private IEnumerable<string> Shown ()
    {
        // Counts every captured line that contains " shown", whichever network logged it.
        return output.ToString ().Split ('\n').Where (line => line.Contains (" shown"));
    }

    private static List<AdsTypes> Ready (AdsHandler handler)
    {
        return (List<AdsTypes>) typeof (AdsHandler).GetField ("listOfAds", BindingFlags.NonPublic | BindingFlags.Instance).GetValue (handler);
    }
}
