/*
 * Gates interstitial and video ads behind a downloaded config, one cooldown timer per ad type, and
 * a first-launch rule. Init reads cached settings, starts the config download and builds the
 * timers. When the download succeeds, OnConfigLoaded rebuilds the timers, registers this object
 * for SDK callbacks, initializes the SDK and marks the wrapper ready. ShowInterstitial and
 * ShowVideo must pass a chain of checks before asking the SDK to show anything. Visibility flags
 * stop the two ad kinds from overlapping, and the Closed callbacks or a five-second watchdog clear
 * those flags and raise BannerClosed.
 */
using System.Collections;
using System;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;
using UnityEngine;

namespace DRARITEC.AppodealAds
{
    public class AppodealWrapper : MonoBehaviour, ISkippableVideoAdListener, IInterstitialAdListener, INonSkippableVideoAdListener
    {
        public string AppKey;

        public event Action BannerClosed;

        private const string FirstRunKey = "appodeal.first_run";

        /// <summary>
        /// OnConfigLoaded combines these masks with bitwise OR, so when both types are enabled the
        /// SDK receives 1 | 130 = 131.
        /// </summary>
        private const int InterstitialAdType = 1;
        private const int VideoAdType = 130;
        private const int ConfirmAdType = 2;

        private AppodealConfig _config;
        private AppodealTimer _interstitialTimer;
        private AppodealTimer _videoTimer;

        private bool _inited;
        /// <summary>
        /// Any Shown callback sets this flag, and AntiHangTimer reads it five seconds after
        /// ShowVideo to decide whether the ad really appeared.
        /// </summary>
        private bool _videoActuallyStarted;

        /// <summary>
        /// While one ad kind is visible, the other is refused by CanShowVideo or
        /// CanShowInterstitial, and OnBannerClosed clears both flags.
        /// </summary>
        private bool _interstitialVisible;
        private bool _videoVisible;
        /// <summary>
        /// Only changes the mask passed to Appodeal.initialize.
        /// </summary>
        private bool _doNotShowVideo;
        
        private bool FirstRun { get; set; }

        public void Awake()
        {
            Appodeal.disableLocationPermissionCheck();
            Appodeal.disableWriteExternalStoragePermissionCheck();
            // Keeps this object, along with its registered ad callbacks and running coroutines,
            // alive across scene loads.
            DontDestroyOnLoad(gameObject);
        }

        public void Init(bool doNotShowVideo)
        {
            // FirstRun must be read before the key is written, or every launch would look like a
            // repeat launch.
            FirstRun = !PlayerPrefs.HasKey(FirstRunKey);
            PlayerPrefs.SetInt(FirstRunKey, 1);
            PlayerPrefs.Save();

            _doNotShowVideo = doNotShowVideo;

            _config = new AppodealConfig();
            // StartCoroutine runs UpdateConfig only up to its first yield, and that yield comes
            // before ConfigLoaded can be raised, so subscribing a few lines later still catches
            // the event.
            StartCoroutine(_config.UpdateConfig());
            // These first timers use the intervals the config constructor read from PlayerPrefs,
            // and with nothing cached each interval is 365 days. Nothing is shown before
            // OnConfigLoaded anyway, because _inited stays false until then.
            _interstitialTimer = new AppodealTimer(_config.InterstitialInterval);
            _videoTimer = new AppodealTimer(_config.VideoInterval);
            _config.ConfigLoaded += OnConfigLoaded;
        }

        public bool ShowInterstitial()
        {
            // The interstitial cooldown restarts as soon as the SDK accepts the show call, while
            // the video cooldown restarts only in the Shown callbacks.
            if (CanShowInterstitial() && Appodeal.show(InterstitialAdType))
            {
                _interstitialVisible = true;
                _interstitialTimer.Reset();
                return true;
            }
            return false;
        }

        public bool ShowVideo()
        {
            // This flag is cleared before each attempt so that a Shown callback from an earlier ad
            // cannot satisfy the watchdog.
            _videoActuallyStarted = false;

            if (CanShowVideo() && Appodeal.show(VideoAdType))
            {
                _videoVisible = true;
                // If no Shown callback arrives within five seconds, the watchdog treats the ad as
                // closed, which resets the flags and raises BannerClosed.
                StartCoroutine(AntiHangTimer());
                return true;
            }
            return false;
        }

        private void OnConfigLoaded()
        {
            Debug.LogWarning("Appodeal: OnConfigLoaded");

            Appodeal.setLogging(true);
            Appodeal.disableLocationPermissionCheck();

            // With both types disabled the SDK is never initialized, yet _inited is still set, so
            // later show attempts are refused by the later checks.
            if (_config.ShowInterstitial || _config.ShowVideo)
            {
                // Rebuilding the timers makes the downloaded intervals take effect, each counting
                // from now. For example, a 3-minute interval allows the first ad three minutes
                // after the config arrives.
                _interstitialTimer = new AppodealTimer(_config.InterstitialInterval);
                _videoTimer = new AppodealTimer(_config.VideoInterval);

                Appodeal.setInterstitialCallbacks(this);
                Appodeal.setSkippableVideoCallbacks(this);
                Appodeal.setNonSkippableVideoCallbacks(this);
                Appodeal.confirm(ConfirmAdType);

                // The mask starts from the interstitial bit or zero and then ORs in the video bit.
                // For example, interstitials disabled and video enabled gives 0 | 130 = 130.
                var adType = (_config.ShowInterstitial) ? InterstitialAdType : 0;
                if (_config.ShowVideo && !_doNotShowVideo) adType = adType | VideoAdType;

                Appodeal.initialize(AppKey, adType);
            }

            _inited = true;
        }

        private IEnumerator AntiHangTimer()
        {
            yield return new WaitForSeconds(5);
            if (!_videoActuallyStarted)
            {
                Debug.Log("Ad not started after 5 seconds");
                OnBannerClosed();
            }
        }

        /// <summary>
        /// Reached from every Closed callback and from the watchdog, so after any close either ad
        /// kind may be shown next.
        /// </summary>
        private void OnBannerClosed()
        {
            _interstitialVisible = false;
            _videoVisible = false;
            if (BannerClosed != null)
            {
                BannerClosed();
            }
        }

        /// <summary>
        /// The checks run in a fixed order, and the first one that fails logs its reason and
        /// returns false. A disabled type keeps its 365-day interval, so the timer check usually
        /// stops it before the enabled check does.
        /// </summary>
        private bool CanShowInterstitial()
        {
            if (!_inited)
            {
                Debug.Log("Skip interstitial: Not inited");
                return false;
            }

            if (_videoVisible)
            {
                Debug.Log("Skip interstitial: Video is playing");
                return false;
            }

            // FirstRun stays fixed for the whole session, so on the first launch ads stay blocked
            // unless the config set ShowFirstTime.
            if (FirstRun && !_config.ShowFirstTime)
            {
                Debug.Log("Skip interstitial: first time!");
                return false;
            }

            if (!_interstitialTimer.TimeToShow())
            {
                Debug.Log("Skip interstitial: show time not exceeded");
                return false;
            }

            if (_config.ShowInterstitial)
            {
                if (Appodeal.isLoaded(InterstitialAdType))
                {
                    return true;
                }
                Debug.Log("Skip interstitial: Interstitial not loaded");
            }
            else
            {
                Debug.Log("Skip interstitial: Interstitials are disabled");
            }
            return false;
        }

        private bool CanShowVideo()
        {
            if (!_inited)
            {
                Debug.Log("Skip video: Not inited");
                return false;
            }

            if (_interstitialVisible)
            {
                Debug.Log("Skip video: Interstitial is shown");
                return false;
            }

            if (FirstRun && !_config.ShowFirstTime)
            {
                Debug.Log("Skip video: first time!");
                return false;
            }

            if (!_videoTimer.TimeToShow())
            {
                Debug.Log("Skip video: show time not exceeded");
                return false;
            }

            if (_config.ShowVideo)
            {
                if (Appodeal.isLoaded(VideoAdType))
                {
                    return true;
                }
                Debug.Log("Skip video: Video not loaded");
            }
            else
            {
                Debug.Log("Skip video: Videos are disabled");
            }
            return false;
        }

        #region IInterstitialAdListener implementation

        void IInterstitialAdListener.onInterstitialLoaded()
        {
            Debug.Log("Interstitial loaded");
        }

        void IInterstitialAdListener.onInterstitialFailedToLoad()
        {
            Debug.Log("Interstitial failed to load");
        }

        void IInterstitialAdListener.onInterstitialShown()
        {
            Debug.Log("Interstitial shown");
            _videoActuallyStarted = true;
        }

        void IInterstitialAdListener.onInterstitialClosed()
        {
            Debug.Log("Interstitial closed");
            OnBannerClosed();
        }

        void IInterstitialAdListener.onInterstitialClicked()
        {
            Debug.Log("Interstitial clicked");
        }

        #endregion

        #region INonSkippableVideoAdListener implementation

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
            // The video cooldown restarts when playback actually begins, not when ShowVideo is
            // called.
            _videoTimer.Reset();
        }

        void INonSkippableVideoAdListener.onNonSkippableVideoFinished()
        {
            Debug.Log("Non-skippable video finished");
        }

        void INonSkippableVideoAdListener.onNonSkippableVideoClosed()
        {
            Debug.Log("Non-skippable video closed");
            OnBannerClosed();
        }

        #endregion

        #region ISkippableVideoAdListener implementation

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
            _videoTimer.Reset();
        }

        void ISkippableVideoAdListener.onSkippableVideoFinished()
        {
            Debug.Log("Skippable video finished");
        }

        void ISkippableVideoAdListener.onSkippableVideoClosed()
        {
            Debug.Log("Skippable video closed");
            OnBannerClosed();
        }

        #endregion
    }
}
