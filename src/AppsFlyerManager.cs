/*
 * Configures the AppsFlyer SDK at startup and reports each successful in-app purchase raised by
 * IAPManager as a revenue event.
 */
using System.Collections.Generic;
using DRARITEC.IAP;
using UnityEngine;

public class AppsFlyerManager : MonoBehaviour
{
    private void Start()
    {
        AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
        AppsFlyer.setAppID("YOUR_APP_ID");
        AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY","AppsFlyerTrackerCallbacks");

        Subscribe();
    }

    private void Subscribe()
    {
        // The subscription is attempted only once, in Start; if IAPManager.Instance is not yet set
        // then, purchases are never reported.
        if (IAPManager.Instance == null)
        {
            Debug.LogError("[AppsFlyerManager] Can't find an IAPManager");
        }
        else
        {
            IAPManager.Instance.PurchaseSucceeded += OnPurchaseSucceed;
        }
    }

    private void OnPurchaseSucceed(IProduct product)
    {
        // The price is written with four decimals, so 0.99 becomes "0.9900".
        var revenue = product.Price.ToString("0.0000");

        AppsFlyer.trackRichEvent("af_revenue", new Dictionary<string, string>{
            { "af_revenue", revenue }
        });
    }
}
