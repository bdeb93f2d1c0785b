// Stand-in for the Appodeal ads SDK (AppodealAds.Unity.Api/Common): logs each call; no ad ever loads.
using UnityEngine;
using AppodealAds.Unity.Common;

namespace AppodealAds.Unity.Common
{
    public interface IInterstitialAdListener
    {
        void onInterstitialLoaded();
        void onInterstitialFailedToLoad();
        void onInterstitialShown();
        void onInterstitialClosed();
        void onInterstitialClicked();
    }

    public interface ISkippableVideoAdListener
    {
        void onSkippableVideoLoaded();
        void onSkippableVideoFailedToLoad();
        void onSkippableVideoShown();
        void onSkippableVideoFinished();
        void onSkippableVideoClosed();
    }

    public interface INonSkippableVideoAdListener
    {
        void onNonSkippableVideoLoaded();
        void onNonSkippableVideoFailedToLoad();
        void onNonSkippableVideoShown();
        void onNonSkippableVideoFinished();
        void onNonSkippableVideoClosed();
    }
}

namespace AppodealAds.Unity.Api
{
    /// <summary>Ad types are bit flags (the callers combine them with |); initializing reports each requested type as failed to load.</summary>
    public class Appodeal
    {
        public const int INTERSTITIAL = 1;
        public const int SKIPPABLE_VIDEO = 2;
        public const int NON_SKIPPABLE_VIDEO = 128;

        private static IInterstitialAdListener _interstitialListener;
        private static ISkippableVideoAdListener _skippableListener;
        private static INonSkippableVideoAdListener _nonSkippableListener;

        public static void initialize(string appKey, int adTypes)
        {
            Debug.Log("[Appodeal stand-in] initialize " + adTypes + ": no ads");
            if ((adTypes & INTERSTITIAL) != 0) _interstitialListener?.onInterstitialFailedToLoad();
            if ((adTypes & SKIPPABLE_VIDEO) != 0) _skippableListener?.onSkippableVideoFailedToLoad();
            if ((adTypes & NON_SKIPPABLE_VIDEO) != 0) _nonSkippableListener?.onNonSkippableVideoFailedToLoad();
        }

        public static bool isLoaded(int adTypes) => false;

        public static bool show(int adTypes)
        {
            Debug.Log("[Appodeal stand-in] show " + adTypes + ": not loaded");
            return false;
        }

        public static void confirm(int adTypes) => Debug.Log("[Appodeal stand-in] confirm " + adTypes);

        public static void setLogging(bool logging) => Debug.Log("[Appodeal stand-in] setLogging " + logging);

        public static void disableLocationPermissionCheck() => Debug.Log("[Appodeal stand-in] disableLocationPermissionCheck");

        public static void disableWriteExternalStoragePermissionCheck() => Debug.Log("[Appodeal stand-in] disableWriteExternalStoragePermissionCheck");

        public static void setInterstitialCallbacks(IInterstitialAdListener listener) => _interstitialListener = listener;

        public static void setSkippableVideoCallbacks(ISkippableVideoAdListener listener) => _skippableListener = listener;

        public static void setNonSkippableVideoCallbacks(INonSkippableVideoAdListener listener) => _nonSkippableListener = listener;
    }
}
