/*
 * Decides whether an ad may be shown and which one, and runs the show. A single persistent
 * instance fetches frequency settings on Awake and on each resume. When they arrive they set the
 * banner, video and external timers and start downloading banner info into the storage.
 * ShowBannerIfPossible offers the slot first to an external network found in the scene, then picks
 * a cached banner or video, instantiates the prefab and hands it to Banner.Show, counting shows
 * and resetting the matching timer. A PlayerPrefs flag set on purchase blocks all ads when
 * _disableAdOnPurchase is on, and Banner events are passed on as this class's own events.
 */
using System;
using System.Linq;
using DRARITEC.IAP;
using UnityEngine;

namespace QuaroLor
{
    public class QuaroLorMain : MonoBehaviour
    {
        /// <summary>
        /// PlayerPrefs key for the purchase flag: 1 blocks ads, while an absent key or 0 allows
        /// them.
        /// </summary>
        private const string AdDisabled = "qwxascscsdcsdcsdcaaweqd";

        /// <summary>
        /// Banner runs its picture and stats coroutines through Instance, so this must be set
        /// before any banner is shown.
        /// </summary>
        private static QuaroLorMain _instance;
        /// <summary>
        /// Banners, videos and external ads each have their own timer so their spacing is
        /// independent; OnFrequencyReceived sets the Timeouts.
        /// </summary>
        private BannerTimer _bannerTimer = new BannerTimer();

        /// <summary>
        /// The banner picked last; OnBannerClosed unsubscribes from this field, not from the
        /// sender.
        /// </summary>
        private Banner _banner;
        private BannerTimer _videoTimer = new BannerTimer();
        /// <summary>
        /// Replaced by OnFrequencyReceived once the download returns.
        /// </summary>
        private FrequencySettings _frequencySettings = new FrequencySettings();
        private BannerStorage _storage;

        /// <summary>
        /// Counts compared with the Max...PerSession limits; nothing in this class resets them, so
        /// they last as long as this object.
        /// </summary>
        private readonly ShowStats _showStats = new ShowStats();
        private IExternalAdvertisingNetwork _external;
        private BannerTimer _externalTimer = new BannerTimer();
        [SerializeField] private GameObject _bannerPrefab;
        [SerializeField] private Transform _bannerRoot;
        /// <summary>
        /// When false, IsSomethingPurchased always returns false and purchases never block ads.
        /// </summary>
        [SerializeField] private bool _disableAdOnPurchase = true;
        [SerializeField] private bool _disableAdOnFirstRun = true;

        public event Action InternetNotReachable;
        public event Action BannerClosed;
        public event Action PageOpened;
        /// <summary>
        /// Raised only after a successful show, with the banner Id; BannerShownRef also passes the
        /// instantiated object.
        /// </summary>
        public event Action<string> BannerShown;
        public event Action<string, GameObject> BannerShownRef;

        public GameObject BannerPrefab { get { return _bannerPrefab; } }

        public static QuaroLorMain Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// A second instance destroys only this component, not its GameObject, and leaves the first
        /// instance in charge.
        /// </summary>
        public void Awake()
        {
            if (_instance != null)
            {
                Debug.LogWarning( "[Banner] QuaroLorMain instance already created" );
                Destroy( this );
                return;
            }
            _instance = this;
            DontDestroyOnLoad( gameObject );
            Init();
            UpdateBanners();

            // The first-run mark is written after Init. The first launch stores 0, so
            // IsFirstRunGame stays true for that whole session, and the next launch stores 1.
            BannerUtils.GameHaveBeenStarted();
        }

        public void Start()
        {
            // Runs after Awake has subscribed to IAPManager, and works out the flag again from the
            // current product list.
            CheckIfAnythingPurchased();
        }

        public void OnDestroy()
        {
            // Unsubscribes only while IAPManager still reports an instance, undoing the
            // subscriptions made in Init.
            if ( IAPManager.IsInstanceAlive() )
            {
                IAPManager.Instance.PurchaseSucceeded -= OnPurchaseSucceeded;
                IAPManager.Instance.RestoreSucceeded -= OnRestoreSucceeded;
            }
        }

        public void OnApplicationPause( bool isPaused )
        {
            // Only resuming (isPaused false) fetches the settings and banner info again; pausing
            // does nothing.
            if ( !isPaused )
            {
                UpdateBanners();
            }
        }

        /// <summary>
        /// Same order as showing: external, then video, then banner. Unlike ShowBannerIfPossible it
        /// does not check the first-run rule, and the video and banner checks still log their
        /// reasons.
        /// </summary>
        public bool CanShowAnything()
        {
            if ( !_frequencySettings.Enabled )
            {
                return false;
            }
            if ( IsSomethingPurchased() )
            {
                return false;
            }

            if ( CanShowExternal() )
            {
                return true;
            }
            if ( CanShowVideo() )
            {
                return true;
            }
            if ( CanShowBanner() )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true when an external ad or one of the own banners or videos was shown. The
        /// first-run rule is checked before Enabled. The parentalControl is passed on to
        /// Banner.Show, which then routes taps through it.
        /// </summary>
        public bool ShowBannerIfPossible( IParentalControl parentalControl )
        {
            if ( _disableAdOnFirstRun && BannerUtils.IsFirstRunGame() )
            {
                Debug.Log( "[Banner] Ad disabled since the game is launched for the first time" );
                return false;
            }
            if ( !_frequencySettings.Enabled )
            {
                Debug.Log( "[Banner] Ad disabled" );
                return false;
            }

            if ( TryToShowExternal() )
            {
                return true;
            }
            return TryToShowBannerOrVideo( parentalControl );
        }

        /// <summary>
        /// The external show is counted only when the network raises Shown (see OnExternalAdShown),
        /// not when this returns true.
        /// </summary>
        private bool TryToShowExternal()
        {
            if ( _external == null )
            {
                return false;
            }
            if ( IsSomethingPurchased() )
            {
                Debug.Log( "[Banner] Something purchased or we are in paid app" );
                return false;
            }
            if ( !_externalTimer.TimeToShow() )
            {
                Debug.Log( "[Banner] Skip external ad - show time not exceeded" );
                return false;
            }
            if ( _showStats.ExternalsShown >= _frequencySettings.MaxExternalsPerSession )
            {
                Debug.Log( "[Banner] Display limit reached for external ad" );
                return false;
            }
            return _external.TryToShowAd();
        }

        /// <summary>
        /// Has the same gates as TryToShowExternal but does not log, and asks the network
        /// CanShowAnything instead of showing.
        /// </summary>
        private bool CanShowExternal()
        {
            if ( _external == null )
            {
                return false;
            }
            if ( IsSomethingPurchased() )
            {
                return false;
            }
            if ( !_externalTimer.TimeToShow() )
            {
                return false;
            }
            if ( _showStats.ExternalsShown >= _frequencySettings.MaxExternalsPerSession )
            {
                return false;
            }
            return _external.CanShowAnything();
        }

        /// <summary>
        /// A video may be shown when ads are enabled, the video timer allows it, the session count
        /// is below MaxVideosPerSession and the storage has one.
        /// </summary>
        private bool CanShowVideo()
        {
            if ( !_frequencySettings.Enabled )
            {
                Debug.Log( "[Banner] Show videos disabled" );
                return false;
            }
            if ( !_videoTimer.TimeToShow() )
            {
                Debug.Log( "[Banner] Skip video - show time not exceeded" );
                return false;
            }
            if ( _showStats.VideosShown >= _frequencySettings.MaxVideosPerSession )
            {
                Debug.Log( "[Banner] Banner video limit reached" );
                return false;
            }
            return _storage.HasVideoToShow();
        }

        /// <summary>
        /// The same checks as CanShowVideo, using the banner timer and MaxBannersPerSession.
        /// </summary>
        private bool CanShowBanner()
        {
            if ( !_frequencySettings.Enabled )
            {
                Debug.Log( "[Banner] Show banners disabled" );
                return false;
            }
            if ( !_bannerTimer.TimeToShow() )
            {
                Debug.Log( "[Banner] Skip banner - show time not exceeded" );
                return false;
            }
            if ( _showStats.BannersShown >= _frequencySettings.MaxBannersPerSession )
            {
                Debug.Log( "[Banner] Banner display limit reached" );
                return false;
            }
            return _storage.HasBannerToShow();
        }

        /// <summary>
        /// When both are allowed the storage chooses between video and banner; when neither is
        /// allowed the result is null.
        /// </summary>
        private Banner PickBannerToShow( bool canShowBanner, bool canShowVideo )
        {
            Banner banner = null;

            if ( canShowBanner && canShowVideo )
            {
                banner = _storage.GetVideoOrBannerToShow();
            }
            else if ( canShowBanner )
            {
                banner = _storage.GetBannerToShow();
            }
            else if ( canShowVideo )
            {
                banner = _storage.GetVideoToShow();
            }
            return banner;
        }

        private bool TryToShowBannerOrVideo( IParentalControl parentalControl )
        {
            if ( IsSomethingPurchased() )
            {
                Debug.Log( "[Banner] Something purchased or we are in paid app" );
                return false;
            }
            // Both CanShow checks run before picking, so each logs its own reason.
            _banner = PickBannerToShow( CanShowBanner(), CanShowVideo() );
            if ( _banner == null )
            {
                Debug.Log( "[Banner] No banners or video to show" );
                return false;
            }

            // The timer to reset follows the kind actually picked: a video resets _videoTimer even
            // if banners were also allowed.
            var bannerTimer = _banner.IsVideo() ? _videoTimer : _bannerTimer;
            return SetupBannerAndShowIfPossible( _banner, bannerTimer, parentalControl );
        }

        /// <summary>
        /// Subscribes before Show so that close, no-internet and page-open events are passed on. If
        /// Show throws, the handlers are removed again and false is returned, so a failed banner
        /// leaves nothing attached.
        /// </summary>
        private bool SetupBannerAndShowIfPossible( Banner banner, BannerTimer bannerTimer, IParentalControl parentalControl)
        {
            banner.Closed += OnBannerClosed;
            banner.InternetNotReachable += OnInternetNotReachable;
            banner.PageOpened += OnPageOpened;

            // Created outside the try so the catch can destroy it; Banner.Show throws when the
            // files are not cached or the prefab has no IBannerView.
            var bannerInstance = InstantiateBannerPrefab();
            try
            {
                banner.Show( parentalControl, bannerInstance );

                if ( banner.IsVideo() )
                {
                    _showStats.VideosShown++;
                }
                else
                {
                    _showStats.BannersShown++;
                }
            }
            catch (Exception e)
            {
                Debug.LogError( "[Banner] Exception: " + e );
                if (_bannerPrefab != null)
                {
                    Destroy( bannerInstance );
                }
                banner.Closed -= OnBannerClosed;
                banner.InternetNotReachable -= OnInternetNotReachable;
                banner.PageOpened -= OnPageOpened;
                return false;
            }

            // The timer is reset and the event raised only on success, so a failed show does not
            // delay the next attempt.
            bannerTimer.Reset();
            if ( BannerShown != null )
            {
                BannerShown( banner.Id );
            }
            if ( BannerShownRef != null )
            {
                BannerShownRef( banner.Id, bannerInstance );
            }
            return true;
        }

        /// <summary>
        /// A missing prefab is only logged and initialisation goes on. The external network's
        /// events and IAPManager's purchase events are hooked here once.
        /// </summary>
        private void Init()
        {
            Debug.Log( "[Banner] Initializing banner system" );
            if ( _bannerPrefab == null )
            {
                Debug.LogError( "[Banner] Banner prefab not set!", this );
            }
            PictureCache.Init();
            _storage = new BannerStorage();
            // The scene is searched only once, here, so a network added later is not found.
            _external = TryToFindExternalNetwork();
            if ( _external != null )
            {
                _external.Init();
                _external.Shown += OnExternalAdShown;
                _external.Closed += OnExternalAdClosed;
            }
            IAPManager.Instance.PurchaseSucceeded += OnPurchaseSucceeded;
            IAPManager.Instance.RestoreSucceeded += OnRestoreSucceeded;
        }

        private void OnPageOpened()
        {
            DispatchEvent( PageOpened );
        }

        private void OnInternetNotReachable()
        {
            DispatchEvent( InternetNotReachable );
        }

        /// <summary>
        /// Relies on _banner still being the banner that closed; it detaches from it before raising
        /// BannerClosed.
        /// </summary>
        private void OnBannerClosed()
        {
            _banner.Closed -= OnBannerClosed;
            _banner.InternetNotReachable -= OnInternetNotReachable;
            _banner.PageOpened -= OnPageOpened;

            DispatchEvent( BannerClosed );
        }

        private void UpdateBanners()
        {
            // Fire-and-forget coroutine; OnFrequencyReceived takes the result.
            StartCoroutine( FrequencySettings.DownloadBannerFrequency( OnFrequencyReceived ) );
        }

        /// <summary>
        /// Returns the first MonoBehaviour that implements the interface. With several of them,
        /// which one is used depends on the order FindObjectsOfType returns.
        /// </summary>
        private IExternalAdvertisingNetwork TryToFindExternalNetwork()
        {
            var monos = FindObjectsOfType<MonoBehaviour>();
            foreach ( var mono in monos )
            {
                var external = mono as IExternalAdvertisingNetwork;
                if ( external != null )
                {
                    Debug.Log( "[Banner] Found external network: " + mono.GetType() );
                    return external;
                }
            }
            return null;
        }

        /// <summary>
        /// Disabled settings are stored, but the timers keep their old Timeouts and no banner info
        /// is downloaded. Intervals are in minutes: IntervalBetweenBanners 5 gives a 5 minute
        /// banner Timeout.
        /// </summary>
        private void OnFrequencyReceived( FrequencySettings settings )
        {
            _frequencySettings = settings;
            Debug.Log( "[Banner] Frequency settings received: " + _frequencySettings );
            if ( !_frequencySettings.Enabled )
            {
                return;
            }
            _bannerTimer.Timeout = TimeSpan.FromMinutes( settings.IntervalBetweenBanners );
            _videoTimer.Timeout = TimeSpan.FromMinutes( settings.IntervalBetweenVideos );
            StartCoroutine( BannerInfoDownloader.DownloadBannerInfo( _storage ) );
            _externalTimer.Timeout = TimeSpan.FromMinutes( settings.IntervalBetweenExternals );
        }

        private void OnExternalAdShown()
        {
            // An external show resets its timer and counts toward MaxExternalsPerSession only when
            // the network raises Shown.
            _externalTimer.Reset();
            _showStats.ExternalsShown++;
        }

        private void OnExternalAdClosed()
        {
            // Closing an external ad raises the same BannerClosed event as an own banner.
            DispatchEvent( BannerClosed );
        }

        private void DispatchEvent( Action evt )
        {
            if ( evt != null )
            {
                evt();
            }
        }

        private bool IsSomethingPurchased()
        {
            if ( !_disableAdOnPurchase )
            {
                return false;
            }
            // Only the value 1 counts; a missing key defaults to 0.
            return PlayerPrefs.GetInt( AdDisabled, 0 ) == 1;
        }

        private void OnPurchaseSucceeded( IProduct obj )
        {
            // Any successful purchase sets the flag; which product it was is not checked. Save
            // writes it out at once.
            PlayerPrefs.SetInt( AdDisabled, 1 );
            PlayerPrefs.Save();
        }

        private void OnRestoreSucceeded()
        {
            CheckIfAnythingPurchased();
        }

        private void CheckIfAnythingPurchased()
        {
            // A null list leaves the flag as it is.
            var products = IAPManager.Instance.GetProducts();
            if ( products == null )
            {
                return;
            }
            // All is true for an empty list too, so no products, or none purchased, clears the
            // flag.
            if ( products.All( p => !p.IsPurchased ) )
            {
                PlayerPrefs.DeleteKey( AdDisabled );
                return;
            }
            foreach ( var pur in products )
            {
                if ( pur.IsPurchased )
                {
                    // The first purchased product sets the flag, and the loop stops there.
                    OnPurchaseSucceeded( pur );
                    break;
                }
            }
        }

        private GameObject InstantiateBannerPrefab()
        {
            Debug.Log( "[Banner] Instantiating prefab " + _bannerPrefab.name + " with root " + _bannerRoot.name );
            var banner = Instantiate( _bannerPrefab, _bannerRoot );
            // Last sibling under the root, so in a UI hierarchy it draws above the root's earlier
            // children.
            banner.transform.SetAsLastSibling();
            return banner;
        }
    }
}
