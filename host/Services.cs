using DarkTonic.MasterAudio;
using DRARITEC.DormeNo.Audio;
using DRARITEC.NetLog;
using DRARITEC.Unity.Platform;
using QuaroLor;
using UnityEngine;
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

        public static void Register()
        {
            EngineHost.RegisterScene(Preload, () => new GameObject("PreloadPermission").AddComponent<PreloadPermission>());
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
