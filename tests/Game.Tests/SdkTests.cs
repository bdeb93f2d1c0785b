/*
 * Checks two platform plug-ins by what they report. The Android alert's OK press reaches its
 * subscriber and clears the shown alert, and booting the MRGS sample scene logs the ad loading
 * error and a failed purchase.
 */
using AndroidJavaPlugins;
using UnityEngine;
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
            // Index 1 of the shown alert holds its message.
            Assert.Equal("Please allow", AlertManager.Shown[1]);
            AlertManager.PressOk();

            Assert.Equal(1, pressed);
            // Pressing OK clears the shown alert.
            Assert.Null(AlertManager.Shown);
        }

        [Fact]
        public void MrgsScreenStartsAfterConsentAndItsBankSellsNothing()
        {
            Engine.Start();
            var log = Engine.CaptureLog();
            Host.Program.Boot("MRGS");
            var screen = UnityEngine.Object.FindObjectOfType<MasterController>();
            // The agreement was shown and accepted, so the kit started and no ad could load.
            Assert.False(screen.advertisingBannerButton.interactable);
            Assert.Contains(log, l => l.StartsWith("[MRGS] MRGS onAdvertisingLoadingError"));

            Host.Program.Run("tap Purchase");
            // The purchase fails and no success is logged.
            Assert.Contains(log, l => l.StartsWith("[MRGS] onBankPurchaseFailed: ru.mail.games.mrgservisetest.purchase1"));
            Assert.DoesNotContain(log, l => l.Contains("onBankPurchaseSuccess"));
        }
    }
}
