// Stand-in for the AppsFlyer Unity SDK: logs each call.
using System.Collections.Generic;
using UnityEngine;

public class AppsFlyer : MonoBehaviour
{
    public static void setAppsFlyerKey(string key) => Debug.Log("[AppsFlyer stand-in] setAppsFlyerKey");

    public static void setAppID(string appleAppId) => Debug.Log("[AppsFlyer stand-in] setAppID " + appleAppId);

    public static void init(string devKey, string callbackObject) => Debug.Log("[AppsFlyer stand-in] init " + callbackObject);

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues) =>
        Debug.Log("[AppsFlyer stand-in] trackRichEvent " + eventName + " " + string.Join(", ", eventValues));
}
