// Stand-in for the AppLovin SDK, not the real one: written from AdsHandler's calls, it sends its events a frame later
// through Host, with SendMessage to the object named in SetUnityAdListener.
using UnityEngine;

public static class AppLovin
{
    private static string sdkKey;
    private static bool initialized;
    private static bool preloaded;
    private static string listener;

    public static void SetSdkKey (string key)
    {
        sdkKey = key;
    }

    public static void InitializeSdk ()
    {
        initialized = sdkKey != null;
    }

    public static void PreloadInterstitial ()
    {
        Host.Later (() =>
        {
            preloaded = initialized;
            if (preloaded)
            {
                Debug.Log ("AppLovin: interstitial loaded");
            }
            Send (preloaded ? "LOADEDINTER" : "LOADINTERFAILED");
        });
    }

    public static bool HasPreloadedInterstitial ()
    {
        return preloaded;
    }

    public static void ShowInterstitial ()
    {
        if (preloaded)
        {
            preloaded = false;
            Debug.Log ("AppLovin: interstitial shown");
            Host.Later (() =>
            {
                Send ("DISPLAYEDINTER");
                Send ("HIDDENINTER");
            });
        }
    }

    public static void SetUnityAdListener (string gameObjectName)
    {
        listener = gameObjectName;
    }

    private static void Send (string ev)
    {
        GameObject.Find (listener)?.SendMessage ("onAppLovinEventReceived", ev);
    }
}
