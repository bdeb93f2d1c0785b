/*
 * Connects the Appodeal SDK's skippable and non-skippable video ads to the game's advertising
 * interface. Awake initializes the SDK with the free app key, registers this object for both
 * callback sets and keeps the object across scenes. TryToShowAd raises Shown when a loaded video
 * is shown and then starts a five-second timer. Closed is raised when the SDK reports a close, or
 * by the timer if no shown callback arrived in time. TryToShowAd, the shown callbacks and the
 * timer all share the _videoActuallyStarted flag.
 */
using UnityEngine;
using DRARITEC.Audio;
using System;
using DRARITEC.UI;
using System.Collections;

using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;

namespace QuaroLor
{
    public class AppodealAdapter : MonoBehaviour, IExternalAdvertisingNetwork, ISkippableVideoAdListener, INonSkippableVideoAdListener
    {
        [SerializeField] string _freeAppKey;
        [SerializeField] string _paidAppKey;

        /// <summary>
        /// Set by either shown callback and read by AntiHangTimer. TryToShowAd clears it before
        /// each attempt.
        /// </summary>
        bool _videoActuallyStarted = false;

        public void Awake()
        {
            DontDestroyOnLoad(gameObject);
            Appodeal.setLogging(true);
            Appodeal.disableLocationPermissionCheck();
            Appodeal.setSkippableVideoCallbacks(this);
            Appodeal.setNonSkippableVideoCallbacks(this);

            Appodeal.confirm(Appodeal.SKIPPABLE_VIDEO);

            // The bitwise OR requests both video types in one call. The same mask is used for the
            // loading check and for showing.
            int AdType = Appodeal.SKIPPABLE_VIDEO | Appodeal.NON_SKIPPABLE_VIDEO;
            Appodeal.initialize(_freeAppKey, AdType);
        }

        public void Init()
        {
        }

        #region IExternalAdvertisingNetwork

        public event Action Shown;
        public event Action Closed;

        public bool TryToShowAd()
        {
            _videoActuallyStarted = false;
            // Shown is raised only when a video is loaded and show reports success. Otherwise
            // nothing is raised and false is returned.
            if (CanShowVideo() && Appodeal.show(Appodeal.SKIPPABLE_VIDEO | Appodeal.NON_SKIPPABLE_VIDEO))
            {
                // Copying the event to a local before the null check keeps a concurrent
                // unsubscribe from nulling it between the check and the call.
                Action shown = Shown;
                if (shown != null) shown();
                StartCoroutine(AntiHangTimer());
                return true;
            }
            return false;
        }

        public bool CanShowAnything()
        {
            return CanShowVideo();
        }


        #endregion

        #region utility

        bool CanShowVideo()
        {
            if (Appodeal.isLoaded(Appodeal.SKIPPABLE_VIDEO | Appodeal.NON_SKIPPABLE_VIDEO)) return true;
            Debug.Log("[Appodeal] Skip video: Video not loaded");
            return false;
        }


        void NotifyClosed()
        {
            Action closed = Closed;
            if (closed != null) closed();
        }

        #endregion

        /// <summary>
        /// Five seconds after a successful show, raises Closed if neither shown callback has fired,
        /// so listeners waiting on Closed are released.
        /// </summary>
        private IEnumerator AntiHangTimer()
        {
            yield return new WaitForSeconds(5);
            if(_videoActuallyStarted == false)
            {
                Debug.Log("Ad not started after 5 seconds");
                NotifyClosed();
            }

        }

        #region Non-Skippable video callback handler

        /// <summary>
        /// The loaded, failed and finished callbacks only log. Only the shown and closed callbacks
        /// change state.
        /// </summary>
        void INonSkippableVideoAdListener.onNonSkippableVideoLoaded()
        {
            Debug.Log("Non-skippable video loaded");
        }

        void INonSkippableVideoAdListener.onNonSkippableVideoFailedToLoad()
        {
            Debug.Log("Non-skippable video failed to load");
        }

        void INonSkippableVideoAdListener.onNonSkippableVideoShown()
        {
            Debug.Log("Non-skippable video shown");
            _videoActuallyStarted = true;
        }

        void INonSkippableVideoAdListener.onNonSkippableVideoFinished()
        {
            Debug.Log("Non-skippable video finished");
        }

        void INonSkippableVideoAdListener.onNonSkippableVideoClosed()
        {
            Debug.Log("Non-skippable video closed");
            NotifyClosed();
        }

        #endregion

        #region Skippable video callback handler
        void ISkippableVideoAdListener.onSkippableVideoLoaded()
        {
            Debug.Log("Skippable video loaded");
        }

        void ISkippableVideoAdListener.onSkippableVideoFailedToLoad()
        {
            Debug.Log("Skippable video failed to load");
        }

        void ISkippableVideoAdListener.onSkippableVideoShown()
        {
            Debug.Log("Skippable video shown");
            _videoActuallyStarted = true;
        }

        void ISkippableVideoAdListener.onSkippableVideoFinished()
        {
            Debug.Log("Skippable video finished");
        }

        void ISkippableVideoAdListener.onSkippableVideoClosed()
        {
            Debug.Log("Skippable video closed");
            NotifyClosed();
        }
        #endregion
    }
}
