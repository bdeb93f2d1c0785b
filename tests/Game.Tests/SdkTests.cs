using System;
using System.Collections.Generic;
using AndroidJavaPlugins;
using DRARITEC.NotificationAndroid;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class SdkTests
    {
        private static List<string> CaptureLog()
        {
            var log = new List<string>();
            Application.logMessageReceived += (condition, stackTrace, type) => log.Add(condition);
            return log;
        }

        [Fact]
        public void AndroidNotificationsAreScheduledAtTheirTimeAndCancelledById()
        {
            Engine.Start();
            NotificationAndroidService.Init();
            var time = new DateTime(2030, 1, 2, 10, 0, 0, DateTimeKind.Utc);

            var first = NotificationAndroidService.Create(new Notification { Title = "Title", Message = "Energy", Time = time });
            var second = NotificationAndroidService.Create(new Notification { Message = "Quest", Time = time.AddHours(1), RepeatTime = TimeSpan.FromMinutes(5) });
            NotificationAndroidService.CancelScheduledNotification(first);

            var left = Assert.Single(LocalNotificationService.Scheduled);
            Assert.Equal(second, left.Id);
            Assert.Equal("Quest", left.Message);
            Assert.Equal(new DateTimeOffset(time.AddHours(1)).ToUnixTimeMilliseconds(), left.Time);
            Assert.Equal(300000L, left.RepeatTime);

            NotificationAndroidService.CancelAllScheduledNotifications();
            Assert.Empty(LocalNotificationService.Scheduled);
        }

        [Fact]
        public void AndroidAlertReportsItsOkButton()
        {
            Engine.Start();
            var pressed = 0;
            var alert = AndroidAlertMain.Instance;
            alert.OkButtonPressed += () => pressed++;

            alert.ShowAlertOk("Permission request", "Please allow", "Ok");
            Assert.Equal("Please allow", AlertManager.Shown[1]);
            AlertManager.PressOk();

            Assert.Equal(1, pressed);
            Assert.Null(AlertManager.Shown);
        }

        [Fact]
        public void MrgsScreenStartsAfterConsentAndItsBankSellsNothing()
        {
            Engine.Start();
            var log = CaptureLog();
            var template = EngineHost.BuildPrefab("MRGS", go =>
            {
                var controller = go.AddComponent<MasterController>();
                foreach (var field in new[] { "advertisingBannerButton", "advertisingVideoButton", "notificationButton" })
                {
                    var button = new GameObject(field);
                    button.transform.SetParent(go.transform);
                    Engine.Set(controller, field, button.AddComponent<Button>());
                }
            });

            var screen = UnityEngine.Object.Instantiate(template).GetComponent<MasterController>();
            // The agreement was shown and accepted, so the kit started and no ad could load.
            Assert.False(screen.advertisingBannerButton.interactable);
            Assert.Contains(log, l => l.StartsWith("[MRGS] MRGS onAdvertisingLoadingError"));

            screen.onPurchaseProduct();
            Assert.Contains(log, l => l.StartsWith("[MRGS] onBankPurchaseFailed: ru.mail.games.mrgservisetest.purchase1"));
            Assert.DoesNotContain(log, l => l.Contains("onBankPurchaseSuccess"));
        }
    }
}
