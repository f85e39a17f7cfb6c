// Stand-in for the StartApp SDK, not the real one: written from AdsHandler's calls, it answers a frame later through Host.
using UnityEngine;

namespace StartApp
{
    public static class StartAppWrapper
    {
        public interface AdEventListener
        {
            void onReceiveAd ();
            void onFailedToReceiveAd ();
        }

        public interface AdDisplayListener
        {
            void adHidden ();
            void adDisplayed ();
            void adClicked ();
        }

        private static bool initialized;

        public static void init ()
        {
            initialized = true;
        }

        public static void loadAd (AdEventListener listener)
        {
            Host.Later (() =>
            {
                if (initialized)
                {
                    Debug.Log ("StartApp: ad loaded");
                    listener.onReceiveAd ();
                }
                else
                {
                    listener.onFailedToReceiveAd ();
                }
            });
        }

        public static void showAd (AdDisplayListener listener)
        {
            Debug.Log ("StartApp: ad shown");
            // The stub never calls adClicked, which the real SDK calls when the user taps the ad.
            Host.Later (() =>
            {
                listener.adDisplayed ();
                listener.adHidden ();
            });
        }
    }
}
