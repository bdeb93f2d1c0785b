/*
 * Builds an Android Location Java object through JNI and copies the latitude and longitude into it
 * with its setters.
 */
using UnityEngine;

public static class YandexAppMetricaExtensionsAndroid
{
    public static AndroidJavaObject ToLocation(this Coordinates self)
    {
        var newLocation = new AndroidJavaObject("android.location.Location", string.Empty);
        newLocation.Call("setLatitude", self.Latitude);
        newLocation.Call("setLongitude", self.Longitude);
        return newLocation;
    }
}
