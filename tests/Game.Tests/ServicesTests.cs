/*
 * Tests the game's services and loose scripts one behaviour at a time. Most tests call
 * Engine.Start, boot the game with Host.Program.Boot, and advance frames or seconds with
 * EngineHost. They then check captured log lines, PlayerPrefs, files under the data folder
 * Engine.Start returns, or private fields read through Host.Make. Network services are pointed at
 * an Engine.LocalServer through GAME_HOST_MAP. The class keeps that server in _server, and xUnit,
 * which builds a fresh instance per test, calls Dispose to release it. Shared helpers build the
 * pooled effect prefab and characters with mount points for the effect and animator tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using AndroidJavaPlugins;
using DarkTonic.MasterAudio;
using DRARITEC.Animation;
using DRARITEC.AppodealAds;
using DRARITEC.Audio;
using DRARITEC.DormeNo;
using DRARITEC.DormeNo.Audio;
using DRARITEC.Flurry;
using DRARITEC.IAP;
using DRARITEC.Model;
using DRARITEC.NetLog;
using DRARITEC.TimeManagement;
using DRARITEC.UI;
using DRARITEC.Unity;
using DRARITEC.Unity.Platform;
using DRARITEC.Unity.PrefabUtils;
using DRARITEC.Zalravio.Animation;
using QuaroLor;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityUi.Localization;
using Xunit;

namespace Game.Tests
{
    /// <summary>The services and loose scripts: sounds, effects, pool, remote config, timers, ads, analytics, quality, helpers.</summary>
    public class ServicesTests : IDisposable
    {
        /// <summary>
        /// Set by Serve, or directly by tests that need a path callback or a handle on the server.
        /// </summary>
        private IDisposable _server;

        /// <summary>Serves the files on a local server for the rest of the test; GAME_HOST_MAP points the names at it.</summary>
        private void Serve(Dictionary<string, string> files, params string[] hosts) => _server = new Engine.LocalServer(files, hosts);

        /// <summary>
        /// Null when the test served nothing.
        /// </summary>
        public void Dispose() => _server?.Dispose();

        /// <summary>An effect stretched between two mount points, with particles.</summary>
        private static PrefabFX Sparks() => EngineHost.BuildPrefab("Sparks", go =>
        {
            // Built as a prefab, so the pool makes instances of it, and the animator test can
            // check that the played effect is not the prefab object.
            go.AddComponent<ParticleSystem>();
            go.AddComponent<StretchFX>();
            go.AddComponent<PrefabFX>();
        }).GetComponent<PrefabFX>();

        /// <summary>A character with a hand and a foot to mount effects on, and its FX container holding the effect.</summary>
        private static FXContainer BuildCharacter(string name, PrefabFX sparks)
        {
            // The Hand and Foot children are found by name as mount points; index 0 is Hand and
            // index 1 is Foot.
            var character = new GameObject(name);
            new GameObject("Hand").transform.SetParent(character.transform);
            new GameObject("Foot").transform.SetParent(character.transform);
            var container = character.AddComponent<FXContainer>();
            // One entry maps the name "Sparks" to the prefab. Passing the same prefab to several
            // characters lets the pool hand one instance from character to character.
            Host.Make.Set(container, "_containerEntries", new List<FXContainerEntry> { new FXContainerEntry { EntryName = "Sparks", PrefabFX = sparks } });
            return container;
        }

        /// <summary>Leo, whose animator states play a sound and a two-point effect, restored from his saved XML settings.</summary>
        private static (Animator, GameObject) BuildAnimatedCharacter(string xml)
        {
            var sparks = Sparks();
            var character = BuildCharacter("Leo", sparks).gameObject;
            var animator = character.AddComponent<Animator>();
            BaseAnimationController controller = character.AddComponent<SingleActionAnimationController>();
            // Deserializes the saved XML into the proxy that carries the controller's settings.
            var saved = (CharacterAnimationControllerXmlProxy) new XmlSerializer(typeof(CharacterAnimationControllerXmlProxy)).Deserialize(new StringReader(xml));
            // The controller is passed by ref, so LoadSettings may assign a different instance to
            // it; Reinitialize then runs on whatever the variable holds.
            saved.LoadSettings(ref controller);
            controller.Reinitialize();
            // Returns the prefab object too, so the caller can tell a pooled instance from the
            // prefab.
            return (animator, sparks.gameObject);
        }

        [Fact]
        public void SoundBuilderKeepsTheNumbersOfRemainingGroupsAndNumbersNewOnesAboveTheOldMaximum()
        {
            // The builder writes Assets/Scripts/Audio/Sound.cs relative to the working directory.
            // The directory is switched to the engine folder and restored in finally, because it
            // is shared by the whole process.
            var folder = Engine.Start();
            var directory = Environment.CurrentDirectory;
            Directory.CreateDirectory(Path.Combine(folder, "Assets/Scripts/Audio"));
            Environment.CurrentDirectory = folder;
            try
            {
                // The first build numbers the two groups Tap and Splash.
                Engine.Sounds("Tap", "Splash");
                var builder = MasterAudio.SafeInstance.gameObject.AddComponent<SoundBuilder>();
                builder.BuildSoundsEnum();
                // DestroyImmediate removes Splash at once, where Destroy would wait for the end of
                // the frame, so the second build no longer sees it.
                UnityEngine.Object.DestroyImmediate(GameObject.Find("Splash"));
                // A MasterAudioGroup parented under the audio object counts as a new group for the
                // rebuild.
                new GameObject("Wind", typeof(MasterAudioGroup)).transform.SetParent(builder.transform);
                MasterAudio.SafeInstance.gameObject.AddComponent<SoundBuilder>().BuildSoundsEnum();

                var written = File.ReadAllText(Path.Combine(folder, "Assets/Scripts/Audio/Sound.cs"));
                // The exact text, line endings included: None stays -1, Tap keeps 1, and the new
                // Wind gets 2.
                Assert.Contains("None=-1,\r\nTap=1,\r\nWind=2\n", written);
            }
            finally
            {
                Environment.CurrentDirectory = directory;
            }
        }

        [Fact]
        public void ScenePlaceholdersBecomePrefabInstancesAndTheLocatorFindsListedResources()
        {
            Engine.Start();
            var prefab = EngineHost.BuildPrefab("ShopWindow", go => go.AddComponent<Canvas>());
            // Registered under its resource path, the one the locator lists.
            EngineHost.RegisterPrefab("UI/Windows/ShopWindow", prefab);
            EngineHost.RegisterScene("Menu", () =>
            {
                var parent = new GameObject("Windows");
                var placeholder = new GameObject("Shop");
                placeholder.transform.SetParent(parent.transform);
                placeholder.transform.localPosition = new Vector3(1, 2, 0);
                placeholder.AddComponent<PrefabRef>().prefab = prefab;
                var locator = parent.AddComponent<ResourcesPrefabLocator>();
                locator.PrefabPaths.Add("UI/Windows/ShopWindow");
            });
            SceneManager.LoadScene("Menu");
            // One frame is enough for the placeholder to be swapped.
            EngineHost.RunFrames(1);

            // The instance takes the placeholder's place under Windows, with the name "Shop",
            // position (1, 2, 0) and no PrefabRef left.
            var shop = GameObject.Find("Windows").transform.GetChild(0);
            Assert.Equal("Shop", shop.name);
            Assert.NotNull(shop.GetComponent<Canvas>());
            Assert.Null(shop.GetComponent<PrefabRef>());
            Assert.Equal(new Vector3(1, 2, 0), shop.localPosition);
            var locator = GameObject.Find("Windows").GetComponent<ResourcesPrefabLocator>();
            // The lookup uses the last segment of the listed path; a name that is not listed gives
            // null.
            Assert.Same(prefab, locator.GetPrefab("ShopWindow"));
            Assert.Null(locator.GetPrefab("MapWindow"));
        }

        [Fact]
        public void NetLoggerGreetsTheLogServerThenForwardsEachLogLine()
        {
            Engine.Start();
            var log = Engine.CaptureLog();
            Host.Program.Boot();
            // The boot scene's logger finds no log server at localhost:9000: it warns once and stays off.
            Assert.Single(log, l => l.StartsWith("Can't connect to localhost:9000"));
            // Port 0 lets the system pick a free loopback port, which is then written into the
            // logger.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var received = Task.Run(() =>
            {
                using (var client = listener.AcceptTcpClient())
                {
                    // The timeout keeps a silent logger from blocking the reader for ever;
                    // received.Wait(5000) bounds the test the same way.
                    client.ReceiveTimeout = 5000;
                    var reader = new BinaryReader(client.GetStream());
                    // BinaryReader.ReadString reads length-prefixed strings. The greeting is eight
                    // of them, and the first three are checked below.
                    var hello = Enumerable.Range(0, 8).Select(i => reader.ReadString()).ToList();
                    // After this reply the next string read is the forwarded log line.
                    new BinaryWriter(client.GetStream()).Write("ready");
                    hello.Add(reader.ReadString());
                    return hello;
                }
            });
            try
            {
                // Pointed at the test's server, it wakes again.
                var logger = UnityEngine.Object.FindObjectOfType<NetLogger>();
                Host.Make.Set(logger, "_port", ((IPEndPoint) listener.LocalEndpoint).Port);
                // With the call stack off, the forwarded line is just the level tag and the
                // message.
                Host.Make.Set(logger, "_sendCallStack", false);
                // Awake is run again so the logger connects with the new port.
                logger.Awake();

                Debug.LogWarning("tree fell");
                EngineHost.RunFrames(1);

                Assert.True(received.Wait(5000));
                Assert.Equal(new[] { "hello", "com.example.game", "1.0" }, received.Result.Take(3));
                Assert.Equal("[W] tree fell", received.Result.Last());
            }
            finally
            {
                // The listener is stopped even when an assertion fails.
                listener.Stop();
            }
        }

        [Fact]
        public void AnalyticsStartWithTheBootSceneAndLogTimedEvents()
        {
            Engine.Start();
            var log = Engine.CaptureLog();
            Host.Program.Boot();
            Assert.Contains("[Flurry stand-in] StartSession", log);
            Assert.Contains("[AppsFlyer stand-in] init AppsFlyerTrackerCallbacks", log);

            FlurryAnalitycs.BeginTimedEvent("Minigame");
            FlurryAnalitycs.EndTimedEvent("Minigame", new Dictionary<string, string> { ["score"] = "3" });
            // The parameters appear as KeyValuePair's own ToString form, "[score, 3]".
            Assert.Contains("[Flurry stand-in] EndLogEvent Minigame [score, 3]", log);
        }

        [Fact]
        public void DebugHudOfTheBootSceneMeasuresTheFrameRateAndCollectsTheLogWithoutErrors()
        {
            Engine.Start();
            Host.Program.Boot();
            Debug.LogWarning("tree fell");
            // One second of frames at 30 per second gives the "30.0" reading below.
            EngineHost.RunSeconds(1);

            Assert.Equal("30.0", Host.Make.Get(UnityEngine.Object.FindObjectOfType<HUDWidget.FPS>(), "sFPS"));
            var console = UnityEngine.Object.FindObjectOfType<HUDWidget.Console>();
            // logResults is read through Host.Make and cast to IEnumerable; its entries are
            // matched by their message field.
            Assert.Contains(((System.Collections.IEnumerable) Host.Make.Get(console, "logResults")).Cast<object>(), l => (string) Host.Make.Get(l, "message") == "tree fell");
            // The widgets' OnGUI ran each frame; an exception there would count as an error.
            Assert.Equal(0, Host.Make.Get(console, "errorCount"));
        }

        [Fact]
        public void AppodealTakesTheFirstConfigTheCdnHasAndKeepsItsIntervals()
        {
            Engine.Start();
            var log = Engine.CaptureLog();
            Serve(new Dictionary<string, string>
            {
                ["/com.example.game/appodeal_config_v2.json"] = "{\"show_video_interval\":-1,\"show_interstitial_interval\":0,\"show_first\":true}",
            }, "cdn.adconfig.example");
            var appodeal = new GameObject("Appodeal").AddComponent<AppodealWrapper>();
            // The downloaded config is stored in PlayerPrefs within the five frames that follow.
            appodeal.Init(false);
            EngineHost.RunFrames(5);

            Assert.Contains("[Appodeal stand-in] initialize 1: no ads", log);
            // show_interstitial_interval 0 and show_video_interval -1 are kept as they are, and
            // show_first true is stored as 1.
            Assert.Equal((0, -1, 1), (PlayerPrefs.GetInt("appodeal.interstitial_interval"), PlayerPrefs.GetInt("appodeal.video_interval"), PlayerPrefs.GetInt("appodeal.show_first_time")));
            Assert.False(appodeal.ShowInterstitial());
            Assert.Contains("Skip interstitial: Interstitial not loaded", log);
        }

        /// <summary>
        /// Counts how often the parental gate is shown. Pass raises AgeConfirmed as if an adult had
        /// confirmed.
        /// </summary>
        private class Gate : IParentalControl
        {
            public event Action AgeConfirmed;
            public int Shown;
            public void ShowParentalControl() => Shown++;
            public void Pass() => AgeConfirmed();
        }

        /// <summary>
        /// Zero times and a banner session count of 1; the banner test expects one showing per
        /// session.
        /// </summary>
        private const string Frequency = "{\"status\":true,\"frequence_banner_time\":0,\"frequence_banner_session\":1,\"frequence_video_time\":0," +
            "\"frequence_video_session\":0,\"frequence_other_time\":0,\"frequence_other_session\":0}";

        /// <summary>The banner service's answers with one image banner linking to the shop.</summary>
        internal static Dictionary<string, string> OneBanner => new Dictionary<string, string>
        {
            ["/api/v1/frequence"] = Frequency,
            ["/api/v1/banners"] = "{\"status\":true,\"count\":1,\"campaigns\":[{\"id\":\"c1\",\"priority\":1}]," +
                "\"banners\":{\"0\":{\"id\":\"7\",\"type\":\"image\",\"image\":\"//ads.example/b7.png\",\"link\":\"http://shop.example/app\",\"campaign_id\":\"c1\"}}}",
            ["/b7.png"] = "picture",
        };

        private QuaroLorMain StartQuaroLor(Dictionary<string, string> files)
        {
            // The banner host is mapped before the boot, so the service's first requests already
            // reach the local server.
            Serve(files, "ads.example");
            return StartQuaroLor();
        }

        /// <summary>
        /// A second launch (not the first run) of the game with the banner service on a local
        /// server (mapped before); runs one second.
        /// </summary>
        internal static QuaroLorMain StartQuaroLor()
        {
            Engine.Start();
            // Marks the launch as not the first run, as the summary describes.
            PlayerPrefs.SetInt("_Banner_afasfsdjfgsk_first_run", 0);
            // An earlier boot in this process, reset mid-download, may have left the download flag set.
            typeof(QuaroLorMain).Assembly.GetType("QuaroLor.FrequencySettings").GetField("_updateInProgress", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
            Host.Program.Boot();
            // One second for the boot and the banner service's requests.
            EngineHost.RunSeconds(1);
            return QuaroLorMain.Instance;
        }

        [Fact]
        public void DownloadedBannerShowsOncePerSessionAndOpensItsLinkBehindTheParentalGate()
        {
            var quaroLor = StartQuaroLor(OneBanner);
            var log = Engine.CaptureLog();
            var gate = new Gate();
            Assert.True(quaroLor.ShowBannerIfPossible(gate));
            // Two frames for the banner window to build its picture.
            EngineHost.RunFrames(2);
            var picture = GameObject.Find("Picture").GetComponent<Image>();
            Assert.True(picture.enabled);
            var closed = 0;
            // Subscribed after showing but before the tap, so only the close that follows the link
            // is counted.
            quaroLor.BannerClosed += () => closed++;

            EngineHost.Tap(picture.gameObject);
            Assert.Equal(1, gate.Shown);
            // The tap only shows the gate; the link opens after Pass.
            Assert.DoesNotContain(log, l => l.Contains("OpenURL"));
            gate.Pass();
            Assert.Contains("Application.OpenURL: http://shop.example/app", log);
            Assert.Equal(1, closed);
            EngineHost.RunFrames(1);
            // The window is gone one frame after closing.
            Assert.Null(GameObject.Find("Picture"));
            // Already shown in this session, so the banner is not offered again.
            Assert.False(quaroLor.ShowBannerIfPossible(gate));
        }

        [Fact]
        public void NoBannerShowsWhileTheBannerListHasNotArrived()
        {
            // The first frequency answer is an error page; the fetch on resume still asks again.
            var asked = 0;
            // Serves only the frequency path: an HTML error page the first time and the Frequency
            // JSON after that. Every other path, the banner list included, gets null.
            _server = new Engine.LocalServer(path => path != "/api/v1/frequence" ? null : asked++ == 0 ? "<html>oops</html>" : Frequency, "ads.example");
            var quaroLor = StartQuaroLor();
            EngineHost.Pause(true);
            // The resume after the pause triggers the second frequency request, so asked reaches
            // 2.
            EngineHost.Pause(false);
            EngineHost.RunSeconds(1);
            Assert.Equal(2, asked);

            // With no banner list there is nothing to show, even after a valid frequency answer.
            Assert.False(quaroLor.ShowBannerIfPossible(new Gate()));
            Assert.False(quaroLor.CanShowAnything());
        }

        [Fact]
        public void BootPicksTheDeviceQualityAndFrameRateAndTheLocationGetsItsEffects()
        {
            Engine.Start();
            // Starts from -1, so the 60 below can only come from the boot.
            Application.targetFrameRate = -1;
            try
            {
                Host.Program.Boot();
                // Twenty-one seconds lets the boot reach the location scene, where FX_Glade is
                // instantiated.
                EngineHost.RunSeconds(21);

                Assert.Equal(60, Application.targetFrameRate);
                Assert.Equal(0, QualitySettings.GetQualityLevel());
                Assert.NotNull(GameObject.Find("FX_Glade(Clone)"));
            }
            finally
            {
                // Set back to 30 even when an assertion fails.
                Application.targetFrameRate = 30;
            }
        }

        [Fact]
        public void RuntimeTimersFireOnTheBootUpdaterOnceDueUnlessCancelled()
        {
            Engine.Start();
            Host.Program.Boot();
            var timer = Engine.Resolve<IRuntimeTimer>();
            int fired = 0, cancelled = 0;
            Action fire = () => fired++, cancel = () => cancelled++;
            timer.Invoke(fire, 0.05f);
            timer.Invoke(cancel, 0.05f);
            // Only the cancelled callback is removed; fire stays scheduled.
            timer.Cancel(cancel);
            EngineHost.RunFrames(1);
            // Not yet due: one frame passes before 0.05 s of real time has.
            Assert.Equal(0, fired);

            // The delay is measured in real time, so the test sleeps 100 ms, past the 0.05 s,
            // before running frames.
            Thread.Sleep(100);
            EngineHost.RunFrames(2);
            // fire ran once, and cancel never ran.
            Assert.Equal((1, 0), (fired, cancelled));
        }

        [Fact]
        public void EveryPauseOfTheBootedGameSchedulesTheSameRemindersOutsideTheNightAndResumeCancelsThem()
        {
            Engine.Start();
            Host.Program.Boot();
            EngineHost.Pause(true);
            var first = LocalNotificationService.Scheduled.Select(n => n.Message).ToList();
            Assert.Contains("Your friends in the forest miss you. Come and play!", first);
            var daily = LocalNotificationService.Scheduled.Single(n => n.Message == "Your daily reward is waiting!");
            // The daily reward reminder is titled and set for 09:00 local time.
            Assert.Equal(("Forest Game", "09:00"), (daily.Title, DateTimeOffset.FromUnixTimeMilliseconds(daily.Time).LocalDateTime.ToString("HH:mm")));
            // Every reminder falls between 9:00 and 20:59 local time.
            Assert.All(LocalNotificationService.Scheduled, n => Assert.InRange(DateTimeOffset.FromUnixTimeMilliseconds(n.Time).LocalDateTime.Hour, 9, 20));

            EngineHost.Pause(false);
            // Resuming clears every scheduled reminder.
            Assert.Empty(LocalNotificationService.Scheduled);
            EngineHost.Pause(true);
            // Assert.Equal compares the sequences in order, so the second pause must schedule the
            // same messages in the same order.
            Assert.Equal(first, LocalNotificationService.Scheduled.Select(n => n.Message));
        }

        [Fact]
        public void APooledEffectReusedByAnotherCharacterSpansThatCharactersMountPoints()
        {
            Engine.Start();
            var sparks = Sparks();
            var leo = BuildCharacter("Leo", sparks);
            var tig = BuildCharacter("Tig", sparks);
            // Returns the character's Hand and Foot, in that order, as the mount points.
            GameObject[] Points(FXContainer c) => new[] { c.transform.Find("Hand").gameObject, c.transform.Find("Foot").gameObject };

            leo.Play("Sparks", Points(leo));
            var fx = leo.GetComponentInChildren<StretchFX>();
            // Stopping returns the instance to the pool.
            leo.Stop("Sparks");
            tig.Play("Sparks", Points(tig));

            // Tig gets Leo's instance back from the pool, and its second mount point is Tig's
            // Foot.
            Assert.Same(fx, tig.GetComponentInChildren<StretchFX>());
            Assert.Same(Points(tig)[1].transform, fx.GetMountPoint(1));
        }

        [Fact]
        public void SoundDeviceAndPlaylistOutliveTheBootSceneAndTheLocationPicksItsMusic()
        {
            Engine.Start();
            Host.Program.Boot();
            var prefab = EngineHost.BuildPrefab("MasterAudio", go => go.AddComponent<MasterAudio>());
            var boot = new GameObject("SoundController");
            // Kept inactive while the private prefab field is set, so the controller wakes with
            // it.
            boot.SetActive(false);
            Host.Make.Set(boot.AddComponent<SoundController>(), "_soundControllerPrefab", prefab);
            boot.SetActive(true);
            var playlist = UnityEngine.Object.FindObjectOfType<PlaylistController>();

            EngineHost.RunSeconds(21);

            Assert.Equal("LOC_Glade", SceneManager.GetActiveScene().name);
            Assert.NotNull(GameObject.Find("MasterAudio(Clone)"));
            // A UnityEngine.Object converts to false once destroyed, so this checks that the
            // playlist survived the scene change.
            Assert.True(playlist);
            Assert.Equal("LOC_Glade", playlist.PlaylistName);
        }

        [Fact]
        public void TheGladeLogsItsMusicAndBriefingVoiceAndMusicSwitchedOffStartsNoneAfterARestart()
        {
            Engine.Start();
            var log = Engine.CaptureLog();
            Host.Program.Boot();
            EngineHost.RunSeconds(21);
            Assert.Contains("[MasterAudio stand-in] playlist LOC_Glade", log);
            Assert.Contains("[MasterAudio stand-in] plays Vo_GladeQuest1", log);

            Host.Program.Run("tap SettingsButton");
            Host.Program.Run("tap SettingsWindow/Music");
            // Saves the setting before Reset, so the next boot reads the music as off.
            PlayerPrefs.Save();
            EngineHost.Reset();
            // A fresh capture, so only lines from the second boot are checked.
            log = Engine.CaptureLog();
            Host.Program.Boot();
            EngineHost.RunSeconds(21);
            Assert.DoesNotContain(log, l => l.Contains("playlist"));
            // The voice still plays; only the music stays off.
            Assert.Contains("[MasterAudio stand-in] plays Vo_GladeQuest1", log);
        }

        [Fact]
        public void AnimatorStatesPlayTheirSoundAndPooledEffectFromSavedSettings()
        {
            Engine.Start();
            new SceneObjectBuilder();
            Engine.Sounds("Tap");
            // The event times are fractions of the state. With the 3 s state set below, the sound
            // starts at 0.2 × 3 = 0.6 s and the effect at 0.5 × 3 = 1.5 s. "Hand Foot" is a list
            // of mount points separated by a space.
            var (animator, sparks) = BuildAnimatedCharacter("<CharacterAnimationControllerXmlProxy Name=\"Leo\">" +
                "<AudioEvents><AudioEvent AnimationName=\"Base Layer.Walk\" TimeToPlay=\"0.2\" TimeToStop=\"-1\" Sound=\"Tap\"/></AudioEvents>" +
                "<CompositeFXEvents><CompositeFX AnimationName=\"Base Layer.Walk\" TimeToPlay=\"0.5\" TimeToStop=\"-1\" FXName=\"Sparks\" MountPoints=\"Hand Foot\"/></CompositeFXEvents>" +
                "</CharacterAnimationControllerXmlProxy>");
            // The 3 s length turns those fractions into seconds.
            animator.stateLength = 3f;

            animator.Play("Walk");
            // After 1 s the sound (0.6 s) has started but the effect (1.5 s) has not.
            EngineHost.RunSeconds(1f);
            Assert.True(Sound.Tap.IsPlaying());
            Assert.False(GameObject.Find("Hand").GetComponentInChildren<PrefabFX>());

            EngineHost.RunSeconds(1f);
            // After 2 s the effect sits under its first mount point, Hand, and spans to Foot.
            var fx = GameObject.Find("Hand").GetComponentInChildren<StretchFX>();
            Assert.Equal("Foot", fx.GetMountPoint(1).name);
            Assert.True(fx.GetComponent<ParticleSystem>().isPlaying);

            // Leaving the state stops both; the effect goes back to the pool and is reused next time.
            animator.Play("Idle");
            // Two frames after leaving Walk, the sound has stopped and the effect is inactive and
            // no longer under Hand.
            EngineHost.RunFrames(2);
            Assert.False(Sound.Tap.IsPlaying());
            Assert.False(fx.gameObject.activeSelf);
            Assert.Null(GameObject.Find("Hand").GetComponentInChildren<StretchFX>());
            animator.Play("Walk");
            // Two seconds again, to pass the 1.5 s mark.
            EngineHost.RunSeconds(2f);
            Assert.Same(fx, GameObject.Find("Hand").GetComponentInChildren<StretchFX>());
            // The pooled instance is not the prefab object itself.
            Assert.NotSame(sparks, fx.gameObject);

            // Backed up and restored, a mount point whose name holds a space keeps its place.
            GameObject.Find("Foot").name = "Left Foot";
            // Renaming Foot to "Left Foot" puts a space inside a mount point name, which the
            // backup and restore below must keep whole.
            var controller = animator.GetComponent<BaseAnimationController>();
            var serializer = new XmlSerializer(typeof(CharacterAnimationControllerXmlProxy));
            var backup = new StringWriter();
            // The proxy is built from the live controller, written to XML, read back and loaded
            // into the controller.
            serializer.Serialize(backup, new CharacterAnimationControllerXmlProxy("Leo", controller));
            ((CharacterAnimationControllerXmlProxy) serializer.Deserialize(new StringReader(backup.ToString()))).LoadSettings(ref controller);
            Assert.Equal("Left Foot", controller.AnimationEvents.OfType<CompositeFXEvent>().Single().GetMountPoint(1).name);
        }

        /// <summary>Boots the game with the CDN (and the address it pings) on a local server holding these files; returns the data folder.</summary>
        private string BootWithCdn(Dictionary<string, string> files)
        {
            // Each file is served under the CDN's Update3 folder, for both the pinged name and the
            // CDN host, so the ping succeeds and the downloads reach this server.
            var folder = Engine.Start();
            Serve(files.ToDictionary(f => "/com.example.game/Update3/" + f.Key, f => f.Value), "8.8.8.8", "cdn.gamestudio.example");
            Host.Program.Boot();
            EngineHost.RunSeconds(21);
            return folder;
        }

        [Fact]
        public void BootDownloadsNewerTextsQuestsAndTuningFromTheCdn()
        {
            // A newline is appended, so the saved file can only equal this text if it came from
            // the download and not from the shipped copy.
            var quest = File.ReadAllText(Path.Combine(Application.dataPath, "Resources/Quests/LOC_Glade/Main.txt")) + "\n";
            var folder = BootWithCdn(new Dictionary<string, string>
            {
                ["Localization/LocalizationVersionUnicode.txt"] = "{\"VersionsData\":{\"Localization/Localization\":2}}",
                ["Localization/Localization.txt"] = "{\"English\":{\"MESSAGE_NO_INTERNET\":\"Offline!\"}}",
                ["CharactersEnergySettings.xml"] = "<Characters><Character Type=\"Leo\" TimeToFullRecover=\"77\"/></Characters>",
                ["OfferSettings.xml"] = "<OfferSettings DaysToShow=\"9\"/>",
                ["ChestOfferSettings.xml"] = "<ChestOfferSettings Days=\"5\" N=\"7\"/>",
                ["Quests/QuestsVersion.txt"] = "{\"Versions\":{\"LOC_Glade/Main\":2}}",
                ["Quests/LOC_Glade/Main.txt"] = quest,
            });

            // Localization version 2 on the CDN is newer than the shipped 1, so the new texts
            // replace the shipped ones.
            Assert.Equal("Offline!", Localization.Get("MESSAGE_NO_INTERNET"));
            var model = Engine.Resolve<GameModel>();
            Assert.Equal(77f, model.GameState.Characters.Single(c => c.CharacterType == CharacterType.Leo).Energy.TimeToFullRecover);
            Assert.Equal(9, model.GameState.DiscountOfferInfo.DaysToShow);
            ChestOfferTools.GetChestOfferSettings(out var days, out var n);
            Assert.Equal((5, 7), (days, n));
            // The downloaded quest is written to persistent data exactly as served.
            Assert.Equal(quest, File.ReadAllText(Path.Combine(folder, "persistent/Quests/LOC_Glade/Main.txt")));
            // The quest version file records the new version 2.
            Assert.Contains("\"LOC_Glade/Main\":2", File.ReadAllText(Path.Combine(folder, "persistent/Quests/QuestsVersion.txt")));
        }

        [Fact]
        public void APingThatGetsNoAnswerKeepsTheBootFromTheCdn()
        {
            Engine.Start();
            // The CDN server answers nothing, but any request would show up in Asked.
            var cdn = new Engine.LocalServer(new Dictionary<string, string>(), "cdn.gamestudio.example");
            _server = cdn;
            // Nothing listens where the pinged address leads.
            Environment.SetEnvironmentVariable("GAME_HOST_MAP", Environment.GetEnvironmentVariable("GAME_HOST_MAP") + ",8.8.8.8=127.0.0.1:1");
            // The ping to the remapped name fails to connect, so its time stays -1 and the boot
            // asks the CDN for nothing.
            Host.Program.Boot();
            EngineHost.RunSeconds(21);

            Assert.Equal("LOC_Glade", SceneManager.GetActiveScene().name);
            Assert.Empty(cdn.Asked);
        }

        [Fact]
        public void FailedCdnDownloadsKeepTheOldVersionsSoTheNextBootRetries()
        {
            // The versions say 2, but the localization and quest texts themselves are not served,
            // so both downloads fail.
            var folder = BootWithCdn(new Dictionary<string, string>
            {
                ["Localization/LocalizationVersionUnicode.txt"] = "{\"VersionsData\":{\"Localization/Localization\":2}}",
                ["CharactersEnergySettings.xml"] = "<Characters/>",
                ["OfferSettings.xml"] = "<OfferSettings/>",
                ["ChestOfferSettings.xml"] = "<ChestOfferSettings Days=\"5\" N=\"7\"/>",
                ["Quests/QuestsVersion.txt"] = "{\"Versions\":{\"LOC_Glade/Main\":2}}",
            });

            // The boot still reaches the location.
            Assert.Equal("LOC_Glade", SceneManager.GetActiveScene().name);
            Assert.Contains("\":1", File.ReadAllText(Path.Combine(folder, "persistent/Localization/LocalizationVersion.txt")));
            // Both version files still read 1, so the next boot sees 2 above 1 and downloads
            // again.
            Assert.Contains("\"LOC_Glade/Main\":1", File.ReadAllText(Path.Combine(folder, "persistent/Quests/QuestsVersion.txt")));
        }
    }
}
