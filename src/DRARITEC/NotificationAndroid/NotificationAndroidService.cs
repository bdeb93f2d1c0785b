using System;
using UnityEngine;

namespace DRARITEC.NotificationAndroid {

	/// <summary>
	/// Notification android service. 
	/// This class ensure the comunication between Unity and plugin.
	/// </summary>
	public class NotificationAndroidService {

		/// <summary>
		/// One shared Java notification object holds the fields for each notification as it is
		/// built. Init must run before any other call.
		/// </summary>
		private static AndroidJavaObject _notification;
		private static AndroidJavaObject _activity;



		/// <summary>
		/// Init the notification service 
		/// </summary>
		public static void Init() {
			var unityPlayer = new AndroidJavaClass( "com.unity3d.player.UnityPlayer" );
			NotificationAndroidService._activity = unityPlayer.GetStatic<AndroidJavaObject>( "currentActivity" );
			NotificationAndroidService._notification = new AndroidJavaObject( "com.dtigames.localnotifications.LocalNotificationService", _activity );
		}

		/// <summary>
		/// Create the specific notification.
		/// </summary>
		/// <returns>The notification.</returns>
		/// <param name="localNotification">Local notification.</param>
		public static int Create(Notification localNotification) {
		    // Null fields are not sent, so a value set on an earlier notification may stay on the
		    // shared Java object.
		    if( localNotification.Title != null )
                 _notification.Call( "setTitle" , localNotification.Title );
		    if( localNotification.Message != null )
                 _notification.Call( "setMessage" , localNotification.Message );
		    if( localNotification.Sound != null )
                 _notification.Call( "setSound" , localNotification.Sound );
		    if( localNotification.IconSmall != null )
                 _notification.Call( "setIconSmall" , localNotification.IconSmall );
		    if( localNotification.IconLarge != null )
                 _notification.Call( "setIconLarge" , localNotification.IconLarge );
		    // A default DateTime has ToBinary() equal to 0, so an unset Time is never sent.
		    if( localNotification.Time.ToBinary() != 0L )
                 _notification.Call( "setTime" , NotificationAndroidService.ToEpochTime( localNotification.Time ) );

            // The repeat interval is always sent, and a default TimeSpan sends 0.
            _notification.Call( "setRepeatTime" , (long) localNotification.RepeatTime.TotalMilliseconds );

            localNotification.NotificationId = _notification.Call<int>( "create" );
			return localNotification.NotificationId;
		}

		/// <summary>
		/// Cancels all scheduled notifications.
		/// </summary>
		public static void CancelAllScheduledNotifications() {
			NotificationAndroidService._notification.CallStatic ("cancelAllScheduledNotifications", NotificationAndroidService._activity);
		}

		/// <summary>
		/// Cancels the scheduled notification.
		/// </summary>
		/// <param name="notificationId">Notification identifier.</param>
		public static void CancelScheduledNotification(int notificationId) {
			NotificationAndroidService._notification.CallStatic ("cancelScheduledNotification", NotificationAndroidService._activity, notificationId);
		}

		/// <summary>
		/// Convert the C# DateTime type to long value.
		/// </summary>
		/// <returns>The time.</returns>
		/// <param name="self">Self.</param>
		private static long ToEpochTime(DateTime self) {
			// Converts to Unix milliseconds. For example, 1970-01-01 00:00:01 UTC gives 1000, and
			// local times are converted to UTC first.
			var date   = new DateTime( 1970 , 1 , 1 , 0 , 0 , 0 , DateTimeKind.Utc );
			var result = ( self.ToUniversalTime() - date ).TotalMilliseconds;
			return System.Convert.ToInt64( result );
		}

	}

}
