using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using AndroidJavaPlugins;
using DRARITEC.IAP;
using DRARITEC.Notifications;
using Newtonsoft.Json;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using ProductType = DRARITEC.IAP.ProductType;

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

        /// <summary>A local validation server that accepts every ping and receipt, reached through GAME_HOST_MAP.</summary>
        private static HttpListener StartValidationServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint) probe.LocalEndpoint).Port;
            probe.Stop();
            var server = new HttpListener();
            server.Prefixes.Add("http://127.0.0.1:" + port + "/");
            server.Start();
            Task.Run(async () =>
            {
                while (server.IsListening)
                {
                    var context = await server.GetContextAsync();
                    var answer = Encoding.UTF8.GetBytes("{\"success\":true,\"valid\":true}");
                    context.Response.OutputStream.Write(answer, 0, answer.Length);
                    context.Response.Close();
                }
            });
            Environment.SetEnvironmentVariable("GAME_HOST_MAP", "api-mobile.store-validation.example=127.0.0.1:" + port);
            return server;
        }

        private static IIAPManager StartStore(params string[] productIds)
        {
            var iap = (IIAPManager) typeof(IIAPManager).Assembly.GetType("DRARITEC.IAP.IAPManager").GetProperty("Instance").GetValue(null);
            iap.Init("app", null, productIds.Select(id => new ProductInfo(id, ProductType.NonConsumable)).ToArray());
            return iap;
        }

        [Fact]
        public void UnpaidPurchaseIsCancelledByTheStore()
        {
            Engine.Start();
            var server = StartValidationServer();
            try
            {
                var iap = StartStore("character.kino");
                IProduct cancelled = null;
                iap.PurchaseCanceled += p => cancelled = p;
                var product = iap.GetProducts().Single();
                Assert.True(iap.Inited);
                Assert.True(product.CanBePurchased);

                iap.LaunchPurchase(product);
                EngineHost.RunSeconds(1);

                Assert.Same(product, cancelled);
                Assert.False(product.IsPurchased);
                Assert.False(iap.PurchaseInProgress);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_HOST_MAP", null);
                server.Stop();
            }
        }

        [Fact]
        public void PaidPurchaseAcceptedByTheServerStaysUnpurchasedWithoutAValidLocalReceipt()
        {
            Engine.Start();
            var server = StartValidationServer();
            var json = JsonConvert.SerializeObject(new { productId = "character.kino", purchaseToken = "token", purchaseTime = 0, purchaseState = 0 });
            var receipt = JsonConvert.SerializeObject(new { Store = "GooglePlay", TransactionID = "t1", Payload = JsonConvert.SerializeObject(new { json, signature = "c2lnbmF0dXJl" }) });
            StandInStore.SetPurchased("character.kino", receipt);
            try
            {
                var iap = StartStore("character.kino");
                var succeeded = false;
                iap.PurchaseSucceeded += p => succeeded = true;
                var product = iap.GetProducts().Single();

                iap.LaunchPurchase(product);
                EngineHost.RunSeconds(1);

                // The server said valid, but the receipt can't be checked without the store key.
                Assert.False(product.IsPurchased);
                Assert.False(succeeded);
                Assert.False(iap.PurchaseInProgress);
            }
            finally
            {
                StandInStore.SetPurchased("character.kino", null);
                Environment.SetEnvironmentVariable("GAME_HOST_MAP", null);
                server.Stop();
            }
        }

        private class KeyLocalization : INotificationLocalization
        {
            public string Localize(string key) => "text of " + key;
        }

        [Fact]
        public void RemindersAreScheduledOutsideTheNightOnPauseAndCancelledOnResume()
        {
            Engine.Start();
            new SceneObjectBuilder();
            var manager = new GameObject("Notifications").AddComponent<NotificationManager>();
            manager.SetLocalizationMethod(new KeyLocalization());
            manager.CreateNotification(new NotificationItem("APP_NAME_BASE", "PUSH_ENERGY_RESTORED", 60f));
            manager.CreateNotification(new NotificationItem("APP_NAME_BASE", "PUSH_RETENTION", 1440f, IosInterval.None));

            EngineHost.Pause(true);

            Assert.Equal(new[] { "text of PUSH_ENERGY_RESTORED", "text of PUSH_RETENTION" }, LocalNotificationService.Scheduled.Select(n => n.Message));
            Assert.All(LocalNotificationService.Scheduled, n =>
            {
                Assert.Equal("text of APP_NAME_BASE", n.Title);
                Assert.InRange(DateTimeOffset.FromUnixTimeMilliseconds(n.Time).LocalDateTime.Hour, 9, 20);
            });
            Assert.Equal(new[] { 0L, 1440L * 60000 }, LocalNotificationService.Scheduled.Select(n => n.RepeatTime));

            EngineHost.Pause(false);
            Assert.Empty(LocalNotificationService.Scheduled);
        }

        [Fact]
        public void BootWithStoragePermissionHeldLoadsTheStartSceneBesideIt()
        {
            Engine.Start();
            EngineHost.RegisterScene("_Start", () => new GameObject("StartScene"));
            new GameObject("Preload").AddComponent<PreloadPermission>();

            EngineHost.RunFrames(2);

            Assert.NotNull(GameObject.Find("StartScene"));
            Assert.NotNull(GameObject.Find("Preload"));
            Assert.Null(AlertManager.Shown);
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
