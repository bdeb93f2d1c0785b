// Stand-in for UniAndroidPermission: the desktop device holds every permission, so each request is allowed.
using System;
using UnityEngine;

public enum AndroidPermission { WRITE_EXTERNAL_STORAGE }

public class UniAndroidPermission : MonoBehaviour
{
    public static bool IsPermitted(AndroidPermission permission) => true;

    public static void RequestPremission(AndroidPermission permission, Action onAllow = null, Action<bool> onDeny = null)
    {
        Debug.Log("[UniAndroidPermission stand-in] " + permission + " allowed");
        onAllow?.Invoke();
    }
}
