/*
 * Derives ownership from the app receipt: it decodes the base64 receipt from the Apple
 * configuration, validates it with AppleValidator and caches the in-app receipts it contains.
 * Non-consumables count as owned when any cached receipt has their id. Any type other than
 * Consumable or NonConsumable counts as owned while a matching receipt expires after the time
 * provider's current UTC time. Consumables are left alone by syncing and are toggled only by
 * ProductPurchased and ProductConsumed. Init must run first, since it stores the product list and
 * time provider the other methods use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

namespace DRARITEC.IAP
{
    internal class IosPurchaseStorage : IPurchaseStorage
    {
        /// <summary>
        /// Keeps its previous value, null at first, whenever a refresh fails.
        /// </summary>
        private AppleInAppPurchaseReceipt[] _productReceipts;
        private List<ProductWrapper> _products;
        private ITimeProvider _timeProvider;

        public void Init(ITimeProvider timeProvider, IEnumerable<ProductWrapper> products)
        {
            _timeProvider = timeProvider;
            _products = products.ToList();
            SyncPurchaseState();            
        }

        /// <summary>
        /// Refreshes the receipts, then recomputes the flag for each non-consumable product;
        /// consumables keep whatever flag they have.
        /// </summary>
        public void SyncPurchaseState()
        {
            UpdateProductReceipts();
            foreach (var productWrapper in _products)
            {
                if (productWrapper.ProductType == ProductType.NonConsumable)
                {
                    productWrapper.IsPurchased = HasReceipt(productWrapper.Id);
                }
                else if (productWrapper.ProductType != ProductType.Consumable)
                {
                    productWrapper.IsPurchased = IsSubscriptionValid(productWrapper.Id);
                }
            }
        }

        /// <summary>
        /// Consumables and non-consumables become owned without checking receipts; subscriptions
        /// are checked against a freshly read receipt.
        /// </summary>
        public void ProductPurchased(ProductWrapper product)
        {
            if (product.ProductType == ProductType.Consumable ||
                product.ProductType == ProductType.NonConsumable)
            {
                product.IsPurchased = true;
            }
            else
            {
                product.IsPurchased = IsSubscriptionValid(product.Id);
            }
        }

        /// <summary>
        /// Only consumables are reset; for any other type an error is logged and the flag is
        /// unchanged.
        /// </summary>
        public void ProductConsumed(ProductWrapper product)
        {
            if (product.ProductType == ProductType.Consumable)
            {
                product.IsPurchased = false;
            }
            else
            {
                Debug.LogError("[IAP] Product " + product.Id + " is not consumable and can't be consumed");
            }
        }

        /// <summary>
        /// Any failure, such as a missing receipt or a receipt the validator rejects, is caught and
        /// logged, and the cached receipts stay as they were.
        /// </summary>
        private void UpdateProductReceipts()
        {
            try
            {
                var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
                var cfg = builder.Configure<IAppleConfiguration>();
                var receiptData = Convert.FromBase64String(cfg.appReceipt);
                var validator = new AppleValidator(AppleTangle.Data());
                AppleReceipt receipt = validator.Validate(receiptData);
                _productReceipts = receipt.inAppPurchaseReceipts;
            }
            catch (Exception e)
            {
                Debug.LogWarning("[IAP] Can't update product receipts: " + e);
            }
        }

        /// <summary>
        /// A linear scan over the cached receipts; a null cache counts as no receipt.
        /// </summary>
        private bool HasReceipt(string storeId)
        {
            if (_productReceipts != null)
            {
                foreach (var productReceipt in _productReceipts)
                {
                    if (productReceipt.productID == storeId)
                    {
                        return true;
                    }
                }
            }

            Debug.LogWarning("[IAP] Receipt for product " + storeId + " was not found");
            return false;
        }

        /// <summary>
        /// Reads the receipt again first, then accepts the first matching receipt that has not
        /// expired. For example, with now at 09:30 UTC, a receipt expiring at 10:00 is valid; one
        /// expiring at 09:00 is skipped and the scan continues, so a later renewal receipt for the
        /// same id can still match.
        /// </summary>
        private bool IsSubscriptionValid(string storeId)
        {
            UpdateProductReceipts();

            if (_productReceipts != null)
            {
                foreach (var productReceipt in _productReceipts)
                {
                    if (productReceipt.productID == storeId)
                    {
                        Debug.Log("[IAP] Subscription expiration date: " + productReceipt.subscriptionExpirationDate);
                        if (productReceipt.subscriptionExpirationDate > _timeProvider.GetUtcNow())
                        {
                            Debug.Log("[IAP] Subscription " + storeId + " is valid");
                            return true;
                        }
                    }
                }
            }
            
            Debug.LogWarning("[IAP] Valid receipt for subscription " + storeId + " not found");
            return false;
        }
    }
}
