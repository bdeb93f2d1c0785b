// Stand-ins for the Android Java classes that src calls by name through AndroidJavaClass/AndroidJavaObject (the local notification service, the alert manager, MCSocial, the clipboard, the Unity player's activity); the engine's AndroidJavaObject.Reset runs Register.
using System.Collections.Generic;
using UnityEngine;

namespace AndroidJavaPlugins
{
    public static class JavaClasses
    {
        public static void Register()
        {
            LocalNotificationService.Scheduled.Clear();
            AlertManager.Shown = null;
            AndroidJavaObject.RegisterClass("com.unity3d.player.UnityPlayer", new UnityPlayer());
            AndroidJavaObject.RegisterClass("android.content.ClipData", new ClipData());
            AndroidJavaObject.RegisterClass("com.dtigames.localnotifications.LocalNotificationService", new LocalNotificationService(), args => new LocalNotificationService());
            AndroidJavaObject.RegisterClass("com.fenbemex.AlertManager", new AlertManager());
            AndroidJavaObject.RegisterClass("com.my.mcsocial.MCSocial", new MCSocial());
        }
    }

    /// <summary>com.unity3d.player.UnityPlayer: its activity hands out the clipboard service.</summary>
    public class UnityPlayer
    {
        public readonly Activity currentActivity = new Activity();
    }

    public class Activity
    {
        public readonly ClipboardManager Clipboard = new ClipboardManager();

        public object getSystemService(string name) => name == "clipboard" ? Clipboard : null;
    }

    public class ClipboardManager
    {
        public ClipData PrimaryClip { get; private set; }

        public void setPrimaryClip(ClipData clip) => PrimaryClip = clip;
    }

    /// <summary>android.content.ClipData: a labelled text.</summary>
    public class ClipData
    {
        public string Label;
        public string Text;

        public ClipData newPlainText(string label, string text) => new ClipData { Label = label, Text = text };
    }

    /// <summary>
    /// com.dtigames.localnotifications.LocalNotificationService: the setters fill the builder, create()
    /// schedules a copy of it under a new id; the schedule is kept in Scheduled.
    /// </summary>
    public class LocalNotificationService
    {
        public static readonly List<LocalNotificationService> Scheduled = new List<LocalNotificationService>();
        private static int _lastId;

        public int Id;
        public string Title;
        public string Message;
        public string Sound;
        public string IconSmall;
        public string IconLarge;
        public long Time;
        public long RepeatTime;

        public void setTitle(string value) => Title = value;
        public void setMessage(string value) => Message = value;
        public void setSound(string value) => Sound = value;
        public void setIconSmall(string value) => IconSmall = value;
        public void setIconLarge(string value) => IconLarge = value;
        public void setTime(long value) => Time = value;
        public void setRepeatTime(long value) => RepeatTime = value;

        public int create()
        {
            var notification = (LocalNotificationService) MemberwiseClone();
            notification.Id = ++_lastId;
            Scheduled.Add(notification);
            Debug.Log("[LocalNotificationService stand-in] scheduled " + notification.Id + " at " + Time + ": " + Message);
            return notification.Id;
        }

        public static void cancelAllScheduledNotifications(object activity) => Scheduled.Clear();

        public static void cancelScheduledNotification(object activity, int id) => Scheduled.RemoveAll(n => n.Id == id);
    }

    /// <summary>
    /// com.fenbemex.AlertManager: keeps the alert shown; PressOk (for the host and tests) closes it and
    /// answers the game object "AndroidAlert" with OnOkButtonPressed, as the Java side does.
    /// </summary>
    public class AlertManager
    {
        public static string[] Shown { get; internal set; }

        public static void ShowAlertOk(string title, string message, string button, object activity)
        {
            Debug.Log("[AlertManager stand-in] " + title + ": " + message + " [" + button + "]");
            Shown = new[] { title, message, button };
        }

        public static void PressOk()
        {
            Shown = null;
            GameObject.Find("AndroidAlert")?.SendMessage("OnOkButtonPressed");
        }
    }

    public class MCSocial
    {
        public static void init(object activity) => Debug.Log("[MCSocial stand-in] init");
    }
}
