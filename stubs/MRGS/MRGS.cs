// Stand-in for the MRGS SDK (service, GDPR, bank, advertising, MyTarget, notifications, users, device, metrics, support, log): logs each call and answers through the caller's delegates; its bank answers unpaid.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MRGS
{
    public interface IMRGSServerDataDelegate
    {
        void loadServerDataDidFinished(string jsonString);
    }

    public class MRGService
    {
        private static readonly MRGService _instance = new MRGService();

        public static MRGService getInstance() => _instance;

        /// <summary>
        /// Answers at once with an empty JSON object, whereas the MRGS SDK passes on the data it
        /// loads from its servers.
        /// </summary>
        public void init(IMRGSServerDataDelegate d, string appId, string secret)
        {
            Debug.Log("[MRGS stand-in] init " + appId);
            d.loadServerDataDidFinished("{}");
        }

        public void onStart() => Debug.Log("[MRGS stand-in] onStart");

        public void onStop() => Debug.Log("[MRGS stand-in] onStop");

        public void confirmBonus(string id) => Debug.Log("[MRGS stand-in] confirmBonus " + id);
    }

    /// <summary>Consent is kept in PlayerPrefs; showing the agreement counts as the user agreeing.</summary>
    public class MRGSGDPR
    {
        private const string AgreedKey = "MRGSGDPR.agreed";
        private static readonly MRGSGDPR _instance = new MRGSGDPR();

        public interface IMRGSGDPRDelegate
        {
            void onUserHasAcceptedGDPR(bool withAdvertising);
        }

        public static MRGSGDPR getInstance() => _instance;

        public IMRGSGDPRDelegate Delegate { get; set; }

        public bool isUserAgreedWithAgreement() => PlayerPrefs.GetInt(AgreedKey, 0) == 1;

        public void showAgreementFromFile(string appId, string file, int version)
        {
            Debug.Log("[MRGS stand-in] showAgreementFromFile " + file + " v" + version + ": user agreed");
            PlayerPrefs.SetInt(AgreedKey, 1);
            // Always reports consent without advertising, whatever choice a user would make in the
            // real agreement dialog.
            Delegate?.onUserHasAcceptedGDPR(false);
        }
    }

    public class MRGSBankProduct
    {
        public string Sku;
        public string Type;
        public bool Rewarded;

        public override string ToString() => Sku + " (" + Type + ")";
    }

    public interface MRGSBankDelegate
    {
        void onBankProductsInfoLoaded(List<MRGSBankProduct> products);
        void onBankPurchaseFailed(MRGSBankProduct product, string description);
    }

    /// <summary>The bank knows every product asked for and sells none: each payment fails as cancelled.</summary>
    public class MRGSBank
    {
        private static readonly MRGSBank _instance = new MRGSBank();

        public static MRGSBank getInstance() => _instance;

        public MRGSBankDelegate Delegate { get; set; }

        /// <summary>
        /// Always true in this stub, whereas the MRGS bank reports whether the store's billing can
        /// be used on the device.
        /// </summary>
        public bool isBankAvailable() => true;

        public void autoNotifyMRGSAboutConsume(bool v) => Debug.Log("[MRGS stand-in] autoNotifyMRGSAboutConsume " + v);

        public void loadProductsInfo(List<KeyValuePair<string, string>> skus)
        {
            Debug.Log("[MRGS stand-in] loadProductsInfo " + skus.Count);
            Delegate?.onBankProductsInfoLoaded(skus.Select(s => new MRGSBankProduct { Sku = s.Key, Type = s.Value }).ToList());
        }

        public void addPayment(string sku, string developerPayload)
        {
            Debug.Log("[MRGS stand-in] addPayment " + sku);
            Delegate?.onBankPurchaseFailed(new MRGSBankProduct { Sku = sku, Type = developerPayload }, "Purchase cancelled");
        }

        /// <summary>
        /// Restores nothing, whereas the MRGS SDK asks the store for earlier purchases.
        /// </summary>
        public void restorePurchase() => Debug.Log("[MRGS stand-in] restorePurchase: nothing to restore");

        public void sendPaymentInfo(string p1, string p2) => Debug.Log("[MRGS stand-in] sendPaymentInfo");
    }

    public class MRGSDevice
    {
        private const string UdidKey = "MRGSDevice.openUDID";
        private static readonly MRGSDevice _instance = new MRGSDevice();

        public interface IMRGSUDIDDelegate
        {
            void onOpenUDIDReceived(string uuid);
        }

        public static MRGSDevice getInstance() => _instance;

        public string GetCountry() => System.Globalization.RegionInfo.CurrentRegion.TwoLetterISORegionName;

        public string GetModel() => SystemInfo.deviceModel;

        /// <summary>The id is made once and kept in PlayerPrefs.</summary>
        public void getOpenUDID(IMRGSUDIDDelegate d)
        {
            if (!PlayerPrefs.HasKey(UdidKey))
            {
                // A random GUID stands in for the device's OpenUDID, so the id changes whenever
                // PlayerPrefs is cleared.
                PlayerPrefs.SetString(UdidKey, Guid.NewGuid().ToString("N"));
            }
            d.onOpenUDIDReceived(PlayerPrefs.GetString(UdidKey));
        }
    }

    public class MRGSUsers
    {
        private static readonly MRGSUsers _instance = new MRGSUsers();
        private readonly List<MRGSUser> _users = new List<MRGSUser>();
        private MRGSUser _current;

        public class MRGSUser
        {
            public string UserId;

            public override string ToString() => "MRGSUser " + UserId;
        }

        public static MRGSUsers getInstance() => _instance;

        public List<MRGSUser> getAllUsers() => _users.ToList();

        public MRGSUser getCurrentUser() => _current;

        public string registerUserWithId(string id)
        {
            if (_users.All(u => u.UserId != id))
            {
                _users.Add(new MRGSUser { UserId = id });
            }
            return id;
        }

        public bool authorizeUserWithId(string id)
        {
            _current = _users.FirstOrDefault(u => u.UserId == id);
            return _current != null;
        }

        public void removeAllUsers()
        {
            _users.Clear();
            _current = null;
        }
    }

    public class MRGSLog
    {
        private static readonly MRGSLog _instance = new MRGSLog();

        public static MRGSLog getInstance() => _instance;

        public void addLog(string s) => Debug.Log("[MRGS] " + s);
    }

    public class MRGSMetrics
    {
        private static readonly MRGSMetrics _instance = new MRGSMetrics();

        public static MRGSMetrics getInstance() => _instance;

        public void AddMetric(int id, int value, int level, int objectId) =>
            Debug.Log("[MRGS stand-in] AddMetric " + id + " = " + value);
    }

    /// <summary>The support desk has no tickets; the dialog closes at once.</summary>
    public class MRGSMyComSupport
    {
        private static readonly MRGSMyComSupport _instance = new MRGSMyComSupport();

        public interface IMRGSMyComSupportDelegate
        {
            void onMyComSupportDialogClosed();
        }

        public static MRGSMyComSupport getInstance() => _instance;

        public IMRGSMyComSupportDelegate Delegate { get; set; }
        public string Secret { get; set; }

        public void addExtraParam(string param) => Debug.Log("[MRGS stand-in] support extra param " + param);

        public void checkTickets() => Debug.Log("[MRGS stand-in] checkTickets: none");

        public void show()
        {
            Debug.Log("[MRGS stand-in] support dialog shown and closed");
            Delegate?.onMyComSupportDialogClosed();
        }
    }

    /// <summary>No ad is ever loaded.</summary>
    public class MRGSMyTarget
    {
        private static readonly MRGSMyTarget _instance = new MRGSMyTarget();

        public enum MyTargetAdvertisingType { FullScreen }

        public interface IMRGSMyTargetDelegate
        {
            void onMyTargetNoAd(MyTargetAdvertisingType type);
        }

        public static MRGSMyTarget getInstance() => _instance;

        public IMRGSMyTargetDelegate Delegate { get; set; }

        public void loadInterstitial()
        {
            Debug.Log("[MRGS stand-in] loadInterstitial: no ad");
            Delegate?.onMyTargetNoAd(MyTargetAdvertisingType.FullScreen);
        }

        public void openInterstitial() => Debug.Log("[MRGS stand-in] openInterstitial: no ad");
    }

    /// <summary>Banner and video content never loads.</summary>
    public class MRGSAdvertising
    {
        private static readonly MRGSAdvertisingContent _banner = new MRGSAdvertisingContent("banner");
        private static readonly MRGSAdvertisingContent _video = new MRGSAdvertisingContent("video");

        public interface MRGSAdvertisingLoadDelegate
        {
            void onAdvertisingLoadingError();
        }

        public interface MRGSAdvertisingShowDelegate
        {
        }

        public class MRGSAdvertisingContent
        {
            private readonly string _kind;

            internal MRGSAdvertisingContent(string kind)
            {
                _kind = kind;
            }

            public MRGSAdvertisingLoadDelegate LoadDelegate { get; set; }
            public MRGSAdvertisingShowDelegate ShowDelegate { get; set; }

            public bool canShowContent() => false;

            public void loadContent()
            {
                Debug.Log("[MRGS stand-in] loadContent " + _kind + ": no ad");
                LoadDelegate?.onAdvertisingLoadingError();
            }

            public void showContent(bool v) => Debug.Log("[MRGS stand-in] showContent " + _kind + ": no ad");
        }

        public static MRGSAdvertisingContent getBanner() => _banner;

        public static MRGSAdvertisingContent getVideo() => _video;
    }

    public class MRGSNotificationManager
    {
        private static readonly MRGSNotificationManager _instance = new MRGSNotificationManager();
        private readonly List<MRGSLocalNotification> _notifications = new List<MRGSLocalNotification>();

        public interface IMRGSNotificationDelegate
        {
            void onNotificationsStatus(bool enabled);
            void onNotificationsSettings(MRGSNotificationsSettings settings);
        }

        public class MRGSLocalNotification
        {
            public string Id { get; set; }
            public string Text { get; set; }
            public long UnixTime { get; set; }
            public string DeveloperPayload { get; set; }

            public static MRGSLocalNotification create(int id, string text, long unixTime) =>
                new MRGSLocalNotification { Id = id.ToString(), Text = text, UnixTime = unixTime };
        }

        public class MRGSNotificationsSettings
        {
        }

        public static MRGSNotificationManager getInstance() => _instance;

        public IMRGSNotificationDelegate Delegate { get; set; }

        /// <summary>
        /// The notification is only stored in a list; unlike the MRGS SDK, the stub schedules no
        /// system notification, so nothing appears at UnixTime.
        /// </summary>
        public void addLocalNotification(MRGSLocalNotification n)
        {
            Debug.Log("[MRGS stand-in] addLocalNotification " + n.Id + " at " + n.UnixTime);
            _notifications.RemoveAll(x => x.Id == n.Id);
            _notifications.Add(n);
        }

        public List<MRGSLocalNotification> getLocalNotifications() => _notifications.ToList();

        /// <summary>
        /// Always reports that notifications are enabled, whereas the MRGS SDK asks the operating
        /// system.
        /// </summary>
        public void areNotificationsEnabled() => Delegate?.onNotificationsStatus(true);

        public void getNotificationsSettings() => Delegate?.onNotificationsSettings(new MRGSNotificationsSettings());
    }
}

namespace MRGS.Android
{
    public class MRGSHelper
    {
        public static AndroidJavaObject getCurrentActivity() =>
            new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
    }
}
