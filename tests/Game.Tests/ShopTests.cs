/*
 * Drives the game through text commands handed to the host program, then checks the rendered
 * screen text, resolved services, saved preferences and files. Each test boots first through
 * StartTests.Boot, and most boot again inside a LocalServer scope, so one flow is seen both
 * without a server and with a local server answering the named host. Run feeds commands strictly
 * in order, and BuyTig chains the taps of one purchase path. The receipt seeded on StandInStore is
 * shared state, so it is cleared in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DarkTonic.MasterAudio;
using DRARITEC.DormeNo;
using DRARITEC.DormeNo.InAppPurchase;
using DRARITEC.DormeNo.UI;
using DRARITEC.UI;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Buying, restoring, the parental gate, settings, rating and the cross-promo shop, each played
    /// from the host's boot scene.
    /// </summary>
    public class ShopTests
    {
        /// <summary>
        /// Store product id for Tig, used both to seed a purchased receipt and to build the
        /// expected validation request path.
        /// </summary>
        private const string TigStoreId = "com.example.game.dormeno.tig";

        /// <summary>
        /// Passes each command to Host.Program.Run in the given order; the "wait n" commands placed
        /// between taps give the UI time to settle before the next tap looks for its target.
        /// </summary>
        private static void Run(params string[] commands)
        {
            foreach (var command in commands)
            {
                Host.Program.Run(command);
            }
        }

        /// <summary>
        /// Taps the carousel's Tig, its buy button and the offer's buy button.
        /// </summary>
        private static void BuyTig()
        {
            Run("tap CharacterButton", "wait 1", "tap Tig/Select", "wait 1", "tap SelectCharacterWindowCarousel/Buy", "wait 1", "tap BuyCharacter/Buy");
        }

        /// <summary>
        /// The first boot has no server, so the offline message appears. Inside the scope the
        /// server answers every request with success but no valid flag, and the test expects the
        /// loading circle right after buying, then after one second the failure text with the
        /// circle gone, a ping request seen and Tig still locked.
        /// </summary>
        [Fact]
        public void BuyingACharacterTheStoreLeavesUnpaidShowsTheFailureAndUnlocksNothing()
        {
            StartTests.Boot();
            BuyTig();
            Assert.Contains("No internet connection", Host.Program.Show());

            using (var server = new Engine.LocalServer(_ => "{\"success\":true}", "api-mobile.store-validation.example"))
            {
                StartTests.Boot();
                BuyTig();
                Assert.Contains("LoadingCircle", Host.Program.Show());
                Run("wait 1");
                Assert.Contains("The purchase failed.", Host.Program.Show());
                Assert.DoesNotContain("LoadingCircle", Host.Program.Show());
                Assert.Contains("/api/ping", server.Asked);
                Assert.False(Engine.Resolve<IInAppPurchases>().IsPurchasedCharacter(CharacterType.Tig));
            }
        }

        [Fact]
        public void APaidReceiptThatTheServerAcceptsStillFailsTheLocalReceiptCheck()
        {
            // The payload nests a JSON string holding the purchase token inside a second JSON
            // object beside the signature, and that payload is itself a string field of the
            // receipt.
            var payload = JsonConvert.SerializeObject(new { json = JsonConvert.SerializeObject(new { purchaseToken = "token" }), signature = "signature" });
            StandInStore.SetPurchased(TigStoreId, JsonConvert.SerializeObject(new { Store = "GooglePlay", TransactionID = "1", Payload = payload }));
            try
            {
                using (var server = new Engine.LocalServer(_ => "{\"success\":true,\"valid\":true}", "api-mobile.store-validation.example"))
                {
                    StartTests.Boot();
                    // Chest count taken before buying; comparing it afterwards shows that no
                    // chests were granted.
                    var packs = Engine.Resolve<DRARITEC.Album.AlbumState>().UnopenedChestsCount;
                    BuyTig();
                    Run("wait 2");

                    Assert.Contains("/api/apps/YOUR_VALIDATION_APP_ID/products/" + TigStoreId + "/transactions/validate", server.Asked);
                    Assert.False(Engine.Resolve<IInAppPurchases>().IsPurchasedCharacter(CharacterType.Tig));
                    Assert.Equal(packs, Engine.Resolve<DRARITEC.Album.AlbumState>().UnopenedChestsCount);
                    // The test expects the loading circle still shown two seconds in, and the
                    // failure text only after a further 60 second wait.
                    Assert.Contains("LoadingCircle", Host.Program.Show());
                    Run("wait 60");
                    Assert.Contains("The purchase failed.", Host.Program.Show());
                }
            }
            finally
            {
                // Clears the seeded receipt even when an assertion throws, so later boots start
                // with nothing purchased.
                StandInStore.SetPurchased(TigStoreId, null);
            }
        }

        [Fact]
        public void RestoreFromTheSettingsReportsItsResult()
        {
            StartTests.Boot();
            Run("tap SettingsButton", "wait 1");
            // The window hides its Restore button on start (restore is the Apple store's); the
            // button's call is made here.
            var settings = UnityEngine.Object.FindObjectOfType<SettingsWindow>();
            settings.Restore();
            // With no server, restoring ends in the offline message.
            Assert.Contains("No internet connection", Host.Program.Show());

            // The server returns null for every request on the CDN host; with that host answering,
            // the test expects the success text and no loading circle after one second.
            using (new Engine.LocalServer(_ => null, "cdn.studio.example"))
            {
                StartTests.Boot();
                Run("tap SettingsButton", "wait 1");
                UnityEngine.Object.FindObjectOfType<SettingsWindow>().Restore();
                Run("wait 1");
                Assert.Contains("Purchases restored.", Host.Program.Show());
                Assert.DoesNotContain("LoadingCircle", Host.Program.Show());
            }
        }

        [Fact]
        public void TheParentalGateConfirmsOnlyALongHoldOfTheNamedShape()
        {
            StartTests.Boot();
            var ui = UnityEngine.Object.FindObjectOfType<UIController>();
            var results = new List<string>();
            // Three rounds: the named shape held 2.5 seconds, the named shape held 1 second, and
            // another shape held 2.5 seconds; only the first is expected to confirm.
            foreach (var (shape, seconds) in new[] { (true, 2.5f), (true, 1f), (false, 2.5f) })
            {
                // A fresh gate is opened and both events subscribed each round, and the expected
                // list holds one entry per round.
                var gate = (ParentControlWindow)ui.OpenWindow("ParentControlWindow");
                gate.AgeConfirmed += () => results.Add("confirmed");
                gate.AgeFaild += () => results.Add("failed");
                var question = gate.GetComponentsInChildren<Text>().Single(t => t.text.StartsWith("Hold")).text;
                // Finds which of the three shape words the "Hold" prompt contains; a prompt naming
                // "square" gives 1.
                var named = Array.FindIndex(new[] { "circle", "square", "triangle" }, question.Contains);
                // For the wrong-shape round the index moves on by one modulo 3, so triangle (2)
                // becomes circle (0).
                var index = shape ? named : (named + 1) % 3;
                EngineHost.Tap(gate.transform.Find("Shape" + index).gameObject, seconds);
                EngineHost.RunSeconds(1);
            }
            Assert.Equal(new[] { "confirmed", "failed", "failed" }, results);
        }

        [Fact]
        public void SettingsSwitchMusicAndSoundAndShowTheVersion()
        {
            StartTests.Boot();
            Run("tap SettingsButton", "wait 1");
            Assert.Contains("Version 1.0.0", Host.Program.Show());

            // One tap on each switch mutes it, and the second Music tap unmutes music again, so
            // each tap flips its setting.
            Run("tap SettingsWindow/Music", "tap SettingsWindow/Sound");
            Assert.True(PersistentAudioSettings.MusicMuted == true);
            Assert.True(PersistentAudioSettings.MixerMuted == true);
            Run("tap SettingsWindow/Music");
            Assert.True(PersistentAudioSettings.MusicMuted == false);
        }

        [Fact]
        public void TheRatingStepAsksOnceAtTheEndOfTheGladeQuestLine()
        {
            StartTests.Boot();
            // Plays the glade quest line to its end: wait seven seconds, tap the berry, drag the
            // water 187 units along x, then hold the plant 2.5 seconds.
            Run("wait 7", "tap Berry", "drag Water 187 0", "hold Plant 2.5", "wait 1");
            Assert.Contains("Do you like the game?", Host.Program.Show());

            // The first Ok leads to the store rating prompt, and a second Ok closes the window.
            Run("tap RattingWindow/Ok");
            Assert.Contains("Please rate us in the store!", Host.Program.Show());
            Run("tap RattingWindow/Ok", "wait 1");
            Assert.DoesNotContain("RattingWindow", Host.Program.Show());
            // The test expects the shown flag saved as 1 and the quest completion key written.
            Assert.Equal(1, PlayerPrefs.GetInt("RattingDialogShow"));
            Assert.True(PlayerPrefs.HasKey("LOC_GladeQuestsCompleted"));
        }

        [Fact]
        public void TheShopDownloadsItsPagesAndOpensThemInTheWebView()
        {
            StartTests.Boot();
            Run("tap ShopButton");
            Assert.Contains("No internet connection", Host.Program.Show());

            // Kept mutable: entries added later change what the running server returns without
            // restarting it.
            var files = new Dictionary<string, string>
            {
                ["/com.example.game/MarketV2/en/index.html"] = "<html>shop</html>",
            };
            using (new Engine.LocalServer(files, "cdn.studio.example"))
            {
                StartTests.Boot();
                // Without its manifest the shop doesn't open, and the next tap tries again.
                Run("tap ShopButton", "wait 1");
                // The manifest lists index.html and logo.png, but only index.html is served.
                files["/com.example.game/MarketV2/en/android_files.json"] = "{\"index.html\":1,\"logo.png\":1}";
                Run("tap ShopButton", "wait 1");

                // The test expects index.html saved under persistentDataPath/MarketV2/en, no
                // logo.png because the server has no such file, the web view pointed at the saved
                // page's file URL, and the saved list "marketFiles_en" naming only index.html.
                var folder = Path.Combine(Application.persistentDataPath, "MarketV2", "en");
                Assert.Equal("<html>shop</html>", File.ReadAllText(Path.Combine(folder, "index.html")));
                Assert.False(File.Exists(Path.Combine(folder, "logo.png")));
                var webView = UnityEngine.Object.FindObjectOfType<UniWebView>();
                Assert.Equal("file://" + Application.persistentDataPath + "/MarketV2/en/index.html", webView.url);
                Assert.Contains("index.html", PlayerPrefs.GetString("marketFiles_en"));
                Assert.DoesNotContain("logo.png", PlayerPrefs.GetString("marketFiles_en"));
            }
        }
    }
}
