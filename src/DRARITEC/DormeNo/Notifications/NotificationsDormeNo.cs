/*
 * Builds the game's local notification queue on NotificationManager. While the game runs, quest
 * completions queue a push for the current location. At InitReminder the energy, offer, daily
 * reward and weekly items are added, and then the base class schedules everything. The quest
 * subscription made in Awake is dropped at the first InitReminder, so quests completed after that
 * add nothing.
 */
using System;
using System.Linq;
using DRARITEC.DormeNo.InAppPurchase;
using DRARITEC.DormeNo.Model;
using DRARITEC.DormeNo.Quest;
using DRARITEC.Model;
using DRARITEC.Notifications;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;

namespace DRARITEC.DormeNo.Notifications
{
    /// <summary>
    /// Passes each key to UnityUi's Localization.Get and returns its result unchanged.
    /// </summary>
    public class NotificationLocalizerDormeNo : INotificationLocalization
    {
        public string Localize(string localizetionKey)
        {
            return UnityUi.Localization.Localization.Get(localizetionKey);
        }
    }

    public class NotificationsDormeNo : NotificationManager
    {
        //Недельный таймер
        private const string _weeklyMsgKey = "PUSH_RETENTION";

        //Оффер
        private const string _offerMsgKey = "PUSH_OFFER";

        // Ежедневный бонус 
        private const string _dailyRewardMsgKey = "PUSH_DAILY_REWARD";

        // Энергия восстановлена
        private const string _energyMsgKey = "PUSH_ENERGY_RESTORED";

        // Имя вашей игры (название приложения).
        private const string _appMsgKey = "APP_NAME_BASE";

        /// <summary>
        /// QuestSystem must already be injected when Awake runs, because Awake subscribes to its
        /// event; the other dependencies are read only when notifications are built.
        /// </summary>
        [Dependency]
        public IInAppPurchases InAppPurchases { get; set; }

        [Dependency]
        public GameModel GameModel { get; set; }

        [Dependency]
        public DailyRewardController DailyRewardController { get; set; }

        [Dependency]
        public QuestSystem QuestSystem { get; set; }

        public override void Awake()
        {
            base.Awake();

            QuestSystem.QuestSequenceCompleted += OnQuestSeqCompletedPush;

            SetLocalizationMethod(new NotificationLocalizerDormeNo());
        }

        public override void InitReminder()
        {
            // AddNotifications runs only while nothing is scheduled: before the first schedule,
            // and again after RemoveAllNotifications clears the flag.
            if (!_hasNotificationsAddToSystem)
                AddNotifications();

            QuestSystem.QuestSequenceCompleted -= OnQuestSeqCompletedPush;
            base.InitReminder();
        }

        private void AddNotifications()
        {
            // Among sleeping characters, the one with the lowest Energy.Amount is chosen, which
            // gives the longest recovery time; the result is null when nobody sleeps.
            CharacterModel sleepingPlayer = GameModel.GameState.Characters.Where(q => q.IsSleeping).OrderBy(a => a.Energy.Amount).FirstOrDefault();

            if (sleepingPlayer != null)
            {
                // Amount is used as a fraction of full energy: Amount 0.25 with TimeToFullRecover
                // 3600 gives 0.75 × 3600 = 2700 seconds, a 45-minute delay.
                var energyRecoverTime = (1 - sleepingPlayer.Energy.Amount) * sleepingPlayer.Energy.TimeToFullRecover;
                TimeSpan energyRecoverData = TimeSpan.FromSeconds(energyRecoverTime);

                CreateNotification(new NotificationItem(_appMsgKey, _energyMsgKey, (float)energyRecoverData.TotalMinutes));
            }

            OfferPush();
            DailyRewardGained();
            // The repeat constructor uses 4320 minutes, which is three days, as both the first
            // delay and the Android repeat period, with a weekly repeat on iOS.
            CreateNotification(new NotificationItem(_appMsgKey, _weeklyMsgKey, 4320, IosInterval.Week));
        }

        private void OfferPush()
        {
            // All five conditions must hold: the player is not paying, DaysCounter + 1 reaches
            // DaysToShow (a counter of 2 with DaysToShow 3 passes), both PlayerPrefs flags equal 1
            // (a missing key reads as 0), and the offer is not cooling down.
            if (!InAppPurchases.IsDonatPlayer() && GameModel.GameState.DaysCounter + 1 >= GameModel.GameState.DiscountOfferInfo.DaysToShow && PlayerPrefs.GetInt("TreeIsFallen") == 1 && PlayerPrefs.GetInt("Treasure") == 1 && !GameModel.GameState.DiscountOfferInfo.InCooldown)
            {
                CreateNotification(new NotificationItem(_appMsgKey, _offerMsgKey, 1440, IosInterval.Day));
            }
        }

        private void DailyRewardGained()
        {
            DateTime now = DateTime.Now;

            // Следующий день в 00:00
            var nextDate = now.AddDays(1).Date;

            // Minutes until half a minute past midnight (the float loses milliseconds, which could
            // land it before midnight). For example, 22:30 gives 90.5 minutes. The night window then
            // moves the notification to 09:00.
            double timeDifference = (nextDate - now).TotalMinutes + 0.5;

            CreateNotification(new NotificationItem(_appMsgKey, _dailyRewardMsgKey, (float)timeDifference));
        }

        private void OnQuestSeqCompletedPush()
        {
            // Enum.Parse throws when CurrentLocationName is not the name of a Locations member.
            var currentLocation = (Locations) Enum.Parse(typeof(Locations), QuestSystem.CurrentLocationName);

            string location = string.Empty;

            // Seven locations map to their own message key; any other location falls to the
            // default marker and is skipped below.
            switch (currentLocation)
            {
                case Locations.LOC_Glade:
                    location = "PUSH_QUEST001";
                    break;

                case Locations.LOC_Forest:
                    location = "PUSH_QUEST002";
                    break;

                case Locations.LOC_Cave2:
                    location = "PUSH_QUEST003";
                    break;

                case Locations.LOC_Hills:
                    location = "PUSH_QUEST004";
                    break;

                case Locations.LOC_Cliffs:
                    location = "PUSH_QUEST005";
                    break;

                case Locations.LOC_Winter:
                    location = "PUSH_QUEST006";
                    break;

                case Locations.LOC_Swamp:
                    location = "PUSH_QUEST007";
                    break;

                default:
                    location = "ERROR_PUSH";
                    break;
            }

            if (location == "ERROR_PUSH")
                return;

            // The push fires when the next random quest is due, converted to minutes: 5400 seconds
            // becomes 90.
            TimeSpan questUpdateTime = TimeSpan.FromSeconds(QuestSystem.SecondsToRandomQuest);

            CreateNotification(new NotificationItem(_appMsgKey, location, (float)questUpdateTime.TotalMinutes));
        }
    }
}
