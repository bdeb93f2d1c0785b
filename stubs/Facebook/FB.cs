// Stand-in for the Facebook SDK for Unity (Facebook.Unity): logs each call.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null) =>
            Debug.Log("[Facebook stand-in] LogPurchase " + logPurchase + " " + currency);
    }
}
