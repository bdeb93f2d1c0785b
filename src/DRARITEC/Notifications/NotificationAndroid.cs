/*
 * Handles that schedule an Android notification when constructed and can cancel it later;
 * NotificationDefault instead only logs the message and cancels nothing.
 */
using DRARITEC.NotificationAndroid;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using UnityUi;

namespace DRARITEC.Notifications
{
    public class NotificationAndroid : IRemoveNotification
    {
        private readonly DRARITEC.NotificationAndroid.Notification _notification;

        public NotificationAndroid(DRARITEC.NotificationAndroid.Notification notification)
        {
            _notification = notification;

            // Create stores the plugin's id on the notification, and RemoveNotification later uses
            // that id to cancel it.
            NotificationAndroidService.Create(_notification);
        }

        public void RemoveNotification()
        {
            DRARITEC.NotificationAndroid.NotificationAndroidService.CancelScheduledNotification(_notification.NotificationId);
        }
    }

    class NotificationDefault : IRemoveNotification
    {
        public NotificationDefault(DRARITEC.NotificationAndroid.Notification notification)
        {
            Debug.Log("Add Notification: " + notification.Message);
        }

        public void RemoveNotification()
        {
        }
    }
}
