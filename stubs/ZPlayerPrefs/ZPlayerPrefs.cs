// Stand-in for ZPlayerPrefs (the encrypted PlayerPrefs script): stores through PlayerPrefs, unencrypted.
using UnityEngine;

/// <summary>
/// Every call passes straight to PlayerPrefs with the same arguments.
/// </summary>
public static class ZPlayerPrefs
{
    public static bool HasKey(string key) => PlayerPrefs.HasKey(key);

    public static int GetInt(string key, int defaultValue = 0) => PlayerPrefs.GetInt(key, defaultValue);

    public static void SetInt(string key, int value) => PlayerPrefs.SetInt(key, value);

    public static string GetString(string key, string defaultValue = "") => PlayerPrefs.GetString(key, defaultValue);

    public static void SetString(string key, string value) => PlayerPrefs.SetString(key, value);

    public static void Save() => PlayerPrefs.Save();
}
