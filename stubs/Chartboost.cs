// Stand-in for the Chartboost SDK, not the real one: written from AdsHandler's calls, it answers a frame later through Host.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK
{
    public class CBLocation
    {
        public static readonly CBLocation Default = new CBLocation ();
    }

    public class CBImpressionError
    {
    }

    public static class Chartboost
    {
        /// <summary>
        /// This stub caches every request a frame later and never invokes the didFailToLoad
        /// delegates, which the real SDK calls when a load fails.
        /// </summary>
        public static Action<CBLocation> didCacheInterstitial, didCloseInterstitial, didCacheRewardedVideo, didCloseRewardedVideo;
        public static Action<CBLocation, CBImpressionError> didFailToLoadInterstitial, didFailToLoadRewardedVideo;
        private static readonly HashSet<string> cached = new HashSet<string> ();

        public static void cacheInterstitial (CBLocation location)
        {
            Cache ("interstitial", () => didCacheInterstitial?.Invoke (location));
        }

        public static void cacheRewardedVideo (CBLocation location)
        {
            Cache ("rewarded video", () => didCacheRewardedVideo?.Invoke (location));
        }

        public static void showInterstitial (CBLocation location)
        {
            Show ("interstitial", () => didCloseInterstitial?.Invoke (location));
        }

        public static void showRewardedVideo (CBLocation location)
        {
            Show ("rewarded video", () => didCloseRewardedVideo?.Invoke (location));
        }

        private static void Cache (string ad, Action didCache)
        {
            Host.Later (() =>
            {
                cached.Add (ad);
                Debug.Log ("Chartboost: " + ad + " cached");
                didCache ();
            });
        }

        private static void Show (string ad, Action didClose)
        {
            if (cached.Remove (ad))
            {
                Debug.Log ("Chartboost: " + ad + " shown");
                Host.Later (didClose);
            }
        }
    }
}
