/*
 * Turns purchase results from IInAppPurchases into game-level events. A success for a store id
 * that has a setting raises ProductPurchased with that id, and any other result raises
 * PurchaseFaild. Init starts the in-app layer and also listens to the IAP manager singleton's
 * restore events. The first restore outcome, success or failure, raises ProductPurchased once with
 * an empty id.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityDI;
using DRARITEC.IAP;
using DRARITEC.TimeManagement;

namespace DRARITEC.DormeNo.InAppPurchase
{
    public class PurchaseProcessor
    {
        [Dependency]
        public IInAppPurchases InAppPurchases { private get; set; }

        [Dependency]
        public ICurrentTimeProvider CurrentTimeProvider { private get; set; }

        public event Action<string> ProductPurchased;

        public event Action PurchaseFaild;

        public bool HasInternetConnection
        {
            get
            {
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// PurchaseProcessCompleted is subscribed right after InAppPurchases.Init, because
        /// InAppPurchases invokes that event without a null check when a purchase result arrives.
        /// </summary>
        public void Init()
        {
            InAppPurchases.Init();
            InAppPurchases.PurchaseProcessCompleted += OnPurchaseProcessCompleted;
            IAPManager.Instance.RestoreSucceeded += Instance_Restore;
            IAPManager.Instance.RestoreFailed += Instance_Restore;
        }

        /// <summary>
        /// The empty id lets subscribers tell a restore apart from a single product purchase. Both
        /// subscriptions are removed, so only the first restore outcome is reported.
        /// </summary>
        private void Instance_Restore()
        {
            NotifyLotPurchased(ProductPurchased,string.Empty);
            IAPManager.Instance.RestoreSucceeded -= Instance_Restore;
            IAPManager.Instance.RestoreFailed -= Instance_Restore;
        }

        /// <summary>
        /// A successful purchase whose store id has no setting raises neither event.
        /// </summary>
        private void OnPurchaseProcessCompleted(PurchaseResult result, string storeId)
        {
            Debug.Log("[PurchaseProcessor] Purchase process completed: " + storeId + " " + result);
            if (result == PurchaseResult.Succeeded)
            {
                var productInfo =
                    InAppPurchases.ProductInfos
                        .FirstOrDefault(x => x.StoreId == storeId);
                if (productInfo != null)
                {
                    ProcessProductPurchase(productInfo);
                }
            }
            else
            {
                if (PurchaseFaild != null)
                {
                    PurchaseFaild();
                }
            }
        }

        private void ProcessProductPurchase(CharacterSetting productInfo)
        {
            NotifyLotPurchased(ProductPurchased, productInfo.StoreId);
        }

        private void NotifyLotPurchased(Action<string> evnt, string storeId)
        {
            if (evnt != null)
            {
                evnt(storeId);
            }
        }
       
    }


    /// <summary>
    /// Adapts ICurrentTimeProvider to the ITimeProvider the IAP manager expects, returning its
    /// current UTC time.
    /// </summary>
    class PurchaseTimeProvider : ITimeProvider
    {
        private ICurrentTimeProvider _timeProvider;

        public PurchaseTimeProvider(ICurrentTimeProvider timeProvider)
        {
            _timeProvider = timeProvider;
        }

        public DateTime GetUtcNow()
        {
            return _timeProvider.CurrentTimeUtc;
        }
    }
}
