/*
 * Queues NotificationItems while the game runs, schedules them as Android notifications when the
 * app pauses or quits, and cancels them all on resume. InitReminder schedules only once until
 * RemoveAllNotifications clears the flag, and _notificationInSystem stops equal items from being
 * scheduled twice. Every show time goes through GetShowTime, which moves night-time hours to the
 * 09 hour. Init must run first, because the cancel and create calls use the service it sets up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRARITEC.DormeNo.Model;
using DRARITEC.NotificationAndroid;
using UnityEngine;
using UnityDI.SceneObjectBinding;
using UnityUi;

namespace DRARITEC.Notifications
{
    public class NotificationManager : SceneObject
    {
        /// <summary>
        /// Items wait here until InitReminder; this class never clears the list, so items stay
        /// queued across pause and resume.
        /// </summary>
        private List<NotificationItem> TimeNotifications = new List<NotificationItem>();
        protected bool _hasNotificationsAddToSystem = false;
        private INotificationLocalization _localizer = null;
        private int minHour = 21;

        private int maxHour = 9;

        private List<NotificationItem> _notificationInSystem = new List<NotificationItem>();

        public override void Awake()
        {
            base.Awake();
            DontDestroyOnLoad(this);

            Init();
        }

        public void Init()
        {
            // The service must exist before RemoveAllNotifications cancels through it.
            NotificationAndroidService.Init();
            RemoveAllNotifications();
            
            _notificationInSystem.Clear();
            
            Debug.Log("NotificationManager Inited");
        }

        public void SetLocalizationMethod(INotificationLocalization localizer)
        {
            _localizer = localizer;
        }

        /// <summary>
        /// Pausing schedules the queue; resuming cancels everything and clears the flag, so the
        /// next pause schedules again.
        /// </summary>
        void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                InitReminder();
            }
            else
            {
                RemoveAllNotifications();
            }
        }
        
        /// <summary>
        /// If a pause has already scheduled the queue, the flag makes this call do nothing.
        /// </summary>
        void OnApplicationQuit()
        {
            this.InitReminder();
        }
        
        public virtual void InitReminder()
        {
            if (!_hasNotificationsAddToSystem)
            {
                _hasNotificationsAddToSystem = true;
                Debug.Log("InitReminder");
                this.RemoveAllNotifications();

                InitTimeNotifications();
            }
        }

        private void InitTimeNotifications()
        {
            List<NotificationItem> notificationItems = TimeNotifications.ToList();
            foreach (NotificationItem tmpItem in notificationItems)
            {
                SetNote(tmpItem);
            }
        }

        public void CreateNotification(NotificationItem notification)
        {
            TimeNotifications.Add(notification);
        }

        //Метод принимает короткий промежуток времени на который нужно задержать нотификацию. На выход ему даётся
        //полноценный объект дата, от которого он будет считать время и его модифицировать
        private DateTime GetShowTime(float delayTime)
        {
            DateTime gameTime = DateTime.Now;
            // Both bounds are reset on each call because the method adds 24 to maxHour; without
            // the reset maxHour would climb to 57, 81 and so on.
            minHour = 21;
            maxHour = 9;
            gameTime = gameTime.AddMinutes(delayTime);
            var modifyTime = gameTime.Hour;

            // The window wraps past midnight, so hours are unrolled onto 21..32: maxHour becomes
            // 33 and early hours gain 24, so 05:00 reads as 29.
            if (minHour > maxHour)
            {
                maxHour += 24;
                if (modifyTime < minHour)
                    modifyTime += 24;
            }
            
            // Times inside the window move forward to the 09 hour and keep their minutes: 23:10
            // gets 33 − 23 = 10 hours and becomes 09:10 the next day, and 05:20 gets 4 hours and
            // becomes 09:20.
            if (modifyTime >= minHour && modifyTime < maxHour)
                gameTime = gameTime.AddHours(maxHour - modifyTime);
            
            if (gameTime.Hour == 0)
            {
                Debug.Log("Время попало на 12 ночи, сдвигаем к 9 утра");
                gameTime = gameTime.AddHours(maxHour);
            }

            Debug.Log("Время показа: " + gameTime);

            return gameTime;
        }

        private void SetNote(NotificationItem note)
        {
            // Repeating items use their full delay from now rather than subtracting the time since
            // creation, and are skipped if an equal item is already scheduled.
            if (note.IsRepeat)
            {
                if (!_notificationInSystem.Contains(note))
                {
                    AddNotification(_localizer.Localize(note.Message), _localizer.Localize(note.Title),
                        GetShowTime(note.NotificationDelay),
                        TimeSpan.FromMinutes(note.RepeatTimeAndroid), note.RepeatTimeiOS);

                    Debug.LogFormat("[Notification] :Создана повторяющаяся нотификация: {0} время прихода {1} , время повтора Android: {2}, iOS: {3}",
                        _localizer.Localize(note.Message), GetShowTime(note.NotificationDelay), note.RepeatTimeAndroid, note.RepeatTimeiOS);

                    _notificationInSystem.Add(note);
                }

                return;
            }
                
            // One-shot items count down from their timestamp: a 45-minute item created 10 minutes
            // ago is shown 35 minutes from now. An item whose delay has passed is only logged, and
            // a non-positive elapsed time schedules nothing.
            DateTime nowTime = DateTime.Now;
            double timeDiff = (nowTime - note.NotificationTimeStamp).TotalMinutes;
            Debug.Log("Время создания пуша: " + timeDiff);

            if (timeDiff > 0)
            {
                double tmpTime = note.NotificationDelay - timeDiff;
                Debug.Log("Новое время пуша: " + tmpTime);
                if (tmpTime > 0)
                {
                    DateTime date = GetShowTime((float) tmpTime);
                    if (!_notificationInSystem.Contains(note))
                    {
                        AddNotification(_localizer.Localize(note.Message), _localizer.Localize(note.Title), date);
                        Debug.LogFormat("[Notification]: Создана  нотификация: " + _localizer.Localize(note.Message) + " время прихода " + date);
                        _notificationInSystem.Add(note);
                    }
                }
                else
                {
                    Debug.LogFormat("[Notification] :Удалена нотификация: {0} - потеряна актуальность",
                        _localizer.Localize(note.Message));
                }
            }
        }

        private IRemoveNotification CreateNotification(DRARITEC.NotificationAndroid.Notification notification)
        {
            return new NotificationAndroid(notification);
        }

        /// <summary>
        /// A zero TimeSpan and IosInterval.None are the defaults for one-shot notifications.
        /// </summary>
        private void AddNotification(string message, string title, DateTime dateTime, TimeSpan repeatInterval = new TimeSpan(), IosInterval repeIntervalIos = IosInterval.None)
        {
            var localNotification = new DRARITEC.NotificationAndroid.Notification();
            localNotification.Title = title;
            localNotification.Message = message;
            localNotification.Time = dateTime;
            localNotification.RepeatTime = repeatInterval;
            localNotification.RepeatTimeIos = repeIntervalIos;

            // Scheduling happens inside the NotificationAndroid constructor that this overload
            // calls.
            CreateNotification(localNotification);
        }

        public void RemoveAllNotifications()
        {
            // Clearing the flag and the scheduled set lets the next InitReminder schedule the
            // whole queue again.
            _hasNotificationsAddToSystem = false;
            _notificationInSystem.Clear();

            NotificationAndroidService.CancelAllScheduledNotifications();

            Debug.Log("[Notification]: Нотифкикации удалены");
        }
    }
}
