/*
 * Describes one pending notification by title key, message key and delay in minutes. Each item is
 * stamped with its creation time so the scheduler can subtract the time that has passed.
 */
using System;
using DRARITEC.DormeNo.InAppPurchase;
using DRARITEC.DormeNo.Model;
using UnityEngine;

namespace DRARITEC.Notifications
{
    public class NotificationItem
    {
        private string _titleKey;
        private string _messageKey;
        private float _delay;
        private DateTime _timeStamp;

        /// <summary>
        /// Items from this constructor never repeat, since IsRepeat keeps its default of false.
        /// </summary>
        public NotificationItem(string titleKey,string messageKey, float delay)
        {
            _titleKey = titleKey;
            _messageKey = messageKey;
            _delay = delay;
            _timeStamp = DateTime.Now;
        }

        /// <summary>
        /// The Android repeat period doubles as the first delay. The item repeats when that period
        /// is positive or an iOS interval is set, so (0, IosInterval.None) gives a one-shot item.
        /// </summary>
        public NotificationItem(string titleKey, string messageKey, float repeatTimeAndroid, IosInterval repeatTimeiOS)
        {
            this._titleKey = titleKey;
            this._messageKey = messageKey;
            this._delay = repeatTimeAndroid;
            this._timeStamp = DateTime.Now;

            if (repeatTimeAndroid > 0 || repeatTimeiOS != IosInterval.None) {
                this.IsRepeat = true;
            }

            this.RepeatTimeAndroid = repeatTimeAndroid;
            this.RepeatTimeiOS = repeatTimeiOS;
        }

        public string Title
        {
            get { return _titleKey; }
        }

        public DateTime NotificationTimeStamp
        {
            get { return _timeStamp; }
        }

        public bool IsRepeat { get; private set; }
        public float RepeatTimeAndroid { get; private set; }
        public IosInterval RepeatTimeiOS { get; private set; }

        public string Message
        {
            get { return _messageKey; }
        }

        public float NotificationDelay
        {
            get { return _delay; }
        }

        /// <summary>
        /// Two items match when their message keys agree and their timestamps share the same hour
        /// and day of the month; title and delay are ignored, so one key queued twice within an
        /// hour compares equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            NotificationItem notificationItem = (NotificationItem) obj;

            return notificationItem != null && notificationItem._messageKey == _messageKey &&
                   notificationItem._timeStamp.Hour == _timeStamp.Hour &&
                   notificationItem._timeStamp.Day == _timeStamp.Day;
        }
    }
}
