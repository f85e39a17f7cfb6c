// Stand-in for the AdColony SDK, not the real one: written from AdsHandler's calls, it answers a frame later through Host.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AdColony
{
    public static Action<bool> OnVideoFinished;
    public static Action<bool, string> OnAdAvailabilityChange;
    private static readonly HashSet<string> available = new HashSet<string> ();

    public static void Configure (string version, string appId, string[] zones)
    {
        Host.Later (() =>
        {
            foreach (var zone in zones)
            {
                available.Add (zone);
                Debug.Log ("AdColony: video loaded in zone " + zone);
                OnAdAvailabilityChange?.Invoke (true, zone);
            }
        });
    }

    public static bool IsVideoAvailable (string zone)
    {
        return available.Contains (zone);
    }

    public static void ShowVideoAd (string zone)
    {
        Debug.Log ("AdColony: video shown in zone " + zone);
        Host.Later (() => OnVideoFinished?.Invoke (true));
    }
}
