using DarkTonic.MasterAudio;
using DRARITEC.DormeNo.Audio;
using DRARITEC.NetLog;
using DRARITEC.Unity.Platform;
using QuaroLor;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The first scene (the storage permission, which then loads the boot scene) and the boot
    /// scene's services: quality, the log sender, music,
    /// cross-promotion banners, AppsFlyer, the debug HUD.
    /// </summary>
    internal static class Services
    {
        public const string Preload = "Preload";
        public const string Mrgs = "MRGS";

        public static void Register()
        {
            EngineHost.RegisterScene(Preload, () => new GameObject("PreloadPermission").AddComponent<PreloadPermission>());
            EngineHost.RegisterScene(Mrgs, BuildMrgs);
        }

        /// <summary>
        /// The MRGS SDK's test screen: MasterController with a button per handler it offers (the
        /// banner, video and notification buttons are the three it binds).
        /// </summary>
        private static void BuildMrgs()
        {
            new GameObject("EventSystem").AddComponent<EventSystem>();
            var screen = Make.Ui("MRGS", null, false);
            screen.AddComponent<Canvas>();
            var controller = screen.AddComponent<MasterController>();
            foreach (var (name, method) in new[]
            {
                ("DeviceInfo", "onGetDeviceInfo"), ("Metric", "OnAddMetricClick"), ("Products", "onGetProductsInfo"),
                ("Purchase", "onPurchaseProduct"), ("Restore", "onRestorePurchase"), ("BillingAvailable", "onIsBillingAvailable"),
                ("Notification", "onAddNewNotification"), ("SupportDialog", "onShowMyComSupportDialog"),
                ("Banner", "onShowAdvertisingBanner"), ("Video", "onShowAdvertisingVideo"), ("MyTarget", "onShowMyTarget"),
            })
            {
                Make.Button(name, screen.transform, controller, method);
            }
            controller.advertisingBannerButton = screen.transform.Find("Banner").GetComponent<Button>();
            controller.advertisingVideoButton = screen.transform.Find("Video").GetComponent<Button>();
            controller.notificationButton = screen.transform.Find("Notification").GetComponent<Button>();
            Make.Ui("Text", controller.notificationButton.transform, true, 0).AddComponent<Text>();
            screen.SetActive(true);
        }

        public static void Build(GameObject ui)
        {
            new GameObject("PlatformInitializer").AddComponent<PlatformInitializer>();
            new GameObject("NetLogger").AddComponent<NetLogger>();
            // Under the UI, so it outlives the boot scene; the playlist is a root object it keeps.
            var music = new GameObject("Music");
            music.transform.SetParent(ui.transform, false);
            Make.Add<MusicController>(music, ("_playlistController", new GameObject("PlaylistController").AddComponent<PlaylistController>()));
            music.AddComponent<VolumeController>();
            var quaroLor = new GameObject("QuaroLor");
            quaroLor.AddComponent<AppodealAdapter>();
            Make.Add<QuaroLorMain>(quaroLor, ("_bannerPrefab", Banner()), ("_bannerRoot", ui.transform));
            new GameObject("AppsFlyer").AddComponent<AppsFlyerManager>();
            Make.Add<HUDMenu>(new GameObject("HUDMenu"), ("menuSkin", ScriptableObject.CreateInstance<GUISkin>()), ("components", new[]
            {
                Widget("FPS", Make.Template<HUDWidget.FPS>("FPS")),
                Widget("Heap", Make.Template<HUDWidget.Heap>("Heap")),
                Widget("Console", Make.Template<HUDWidget.Console>("Console",
                    ("consoleSkin", ScriptableObject.CreateInstance<GUISkin>()),
                    ("buttonStyle", new GUIStyle()),
                    ("scrollViewStyle", new GUIStyle()),
                    ("consoleText", new GUIStyle()),
                    ("outputColor", new HUDWidget.Console.OutputColor()))),
            }));
        }

        /// <summary>
        /// A debug HUD widget, on from the start (the menu's toggles can't be pressed here).
        /// </summary>
        private static HUDComponents Widget(string name, Component prefab)
        {
            return new HUDComponents { button_name = name, prefab = prefab.transform, isActive = true };
        }

        private static GameObject Banner()
        {
            return Make.Template("Banner", go =>
            {
                var picture = Make.Ui("Picture", go.transform).AddComponent<Image>();
                picture.gameObject.AddComponent<Button>();
                var close = Make.Ui("Close", go.transform, true, 100);
                close.AddComponent<Image>();
                Make.Add<BannerView>(go, ("_picture", picture), ("_closeButton", close.AddComponent<Button>()));
            });
        }
    }
}
