using UnityEngine;
using System;

public class AndroidAlertMain : MonoBehaviour
{
    private const string PackageClassName = "com.fenbemex.AlertManager";

    /// <summary>
    /// Looks the object up by name on every access. If the named object exists without this
    /// component, GetComponent returns null.
    /// </summary>
    public static AndroidAlertMain Instance // This is to access the instance from other scripts. Only one can exist
    {
        get
        {
            var go = GameObject.Find("AndroidAlert"); // Search for the GameObject this is attached to
            if (go == null) // If it doesn't exist, then create one and attach an instance of this script
            {
                go = new GameObject("AndroidAlert");
                return go.AddComponent<AndroidAlertMain>();
            }
            return go.GetComponent<AndroidAlertMain>();
        }
    }

    public event Action OkButtonPressed;

    public void ShowAlertOk(string title, string message, string buttonText)
    {
        AndroidJavaClass PluginClass = new AndroidJavaClass(PackageClassName); // Create the Java class connection
		// The current activity is passed so the Java side can show the dialog on it.
		PluginClass.CallStatic("ShowAlertOk", title, message, buttonText, GetActivity()); // Call the static method from the Java class
    }

    private void OnOkButtonPressed()
    {
        if (OkButtonPressed != null) OkButtonPressed();
    }

    private static AndroidJavaObject GetActivity()
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        return jc.GetStatic<AndroidJavaObject>("currentActivity");
    }
}
