/*
 * A per-product store snapshot that InAppPurchases stores as JSON and reads back for ownership
 * checks.
 */
using UnityEngine;
using UnityEngine.Purchasing;

namespace DRARITEC.DormeNo.InAppPurchase
{
    public class PriceInfo  {
        public string StoreId;
        public float Price;
        public string Currency;
        public string LocalizedPrice;
        public bool IsPurchased;
    }
}
