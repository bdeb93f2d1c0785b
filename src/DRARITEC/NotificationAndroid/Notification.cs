using System;
using DRARITEC.Notifications;

namespace DRARITEC.NotificationAndroid {

	/// <summary>
	/// Notification class.
	/// </summary>
	public class Notification{

		/// <summary>
		/// Notification id.
		/// </summary>
		public int NotificationId { get; internal set; }

		/// <summary>
		/// The title of the notification.
		/// </summary>
		public string Title { get; set; }

		/// <summary>
		/// The content of the notification, "description of the notification".
		/// </summary>
		public string Message { get; set; }

		/// <summary>
		/// The sound of the notification. e.g: "notification_sound"
		/// </summary>
		public string Sound { get; set; }


		/// <summary>
		/// The icon small of the notification. e.g: "notification_icon_small"
		/// </summary>
		public string IconSmall { get; set; }


		/// <summary>
		/// The icon large of the notification. e.g: "notification_icon_large"
		/// </summary>
		public string IconLarge { get; set; }

		/// <summary>
		/// The time when the notification need arrive.
		/// </summary>
		public DateTime Time { get; set; }

		/// <summary>
		/// The time interval to repeat notification
		/// </summary>
		public TimeSpan RepeatTime { get; set; }

        /// <summary>
        /// Repeat interval used on iOS, where repetition is expressed as an IosInterval value
        /// instead of a TimeSpan.
        /// </summary>
        public IosInterval RepeatTimeIos { get; set; }


    }
}
