using AndroidJavaPlugins;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class SdkTests
    {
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
            var log = Engine.CaptureLog();
            var template = EngineHost.BuildPrefab("MRGS", go =>
            {
                var controller = go.AddComponent<MasterController>();
                foreach (var field in new[] { "advertisingBannerButton", "advertisingVideoButton", "notificationButton" })
                {
                    var button = new GameObject(field);
                    button.transform.SetParent(go.transform);
                    Host.Make.Set(controller, field, button.AddComponent<Button>());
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
