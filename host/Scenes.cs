/*
 * Builds the boot scene in code and registers every scene and bundle the game loads by name.
 * Register gives EngineHost the boot scene's builder, then calls each registrar in turn. BuildBoot
 * makes the root managers and video player, then a UI root that carries the audio groups,
 * analytics, quests, offers, prefabs and UIController. It ends by handing that root to
 * Services.Build. Fader supplies the two fader templates the UIController field list binds.
 */
using System.Linq;
using DarkTonic.MasterAudio;
using DRARITEC.Audio;
using DRARITEC.DormeNo;
using DRARITEC.DormeNo.Notifications;
using DRARITEC.DormeNo.Quest;
using DRARITEC.DormeNo.UI;
using DRARITEC.Flurry;
using DRARITEC.TimeManagement;
using DRARITEC.UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Host
{
    /// <summary>
    /// The scenes and asset bundles the game loads by name, built with the objects and fields its
    /// code looks up or binds.
    /// </summary>
    internal static class Scenes
    {
        public const string Boot = "_Start";

        public static void Register()
        {
            EngineHost.RegisterScene(Boot, BuildBoot);
            Bundles.Register();
            Locations.Register();
            AlbumJobs.Register();
            LocationJobs.Register();
            Minigames.Register();
            Services.Register();
        }

        private static void BuildBoot()
        {
            new GameObject("GameMain").AddComponent<GameMain>();
            new GameObject("EventSystem").AddComponent<EventSystem>();
            new GameObject("NotificationManager").AddComponent<NotificationsDormeNo>();
            new GameObject("SceneController").AddComponent<SceneController>();
            new GameObject("TimerUpdater").AddComponent<TimerUpdater>();
            var player = new GameObject("MediaPlayerFullScreenCtrl").AddComponent<MediaPlayerFullScreenCtrl>();
            player.m_objVideo = Make.Ui("Video", player.transform);
            player.m_objVideo.AddComponent<MediaPlayerCtrl>();

            var ui = Make.Ui("UIController");
            // Centres the UI root on screen. Screen.width / 2 is integer division, so a width of
            // 1025 gives x = 512.
            ui.transform.position = new Vector3(Screen.width / 2, Screen.height / 2, 0);
            ui.AddComponent<Canvas>();
            var audio = new GameObject("MasterAudio");
            audio.transform.SetParent(ui.transform, false);
            audio.AddComponent<MasterAudio>();
            // Makes one audio group per Sound enum name, plus two extra voice lines and the
            // minigames' voices.
            foreach (var name in System.Enum.GetNames(typeof(Sound)).Append("Vo_GladeQuest1").Append("Vo_MotherCalling").Concat(Minigames.Voices))
            {
                var group = new GameObject(name);
                group.transform.SetParent(audio.transform, false);
                // Only names starting with "Vo_" go on the "Quests" bus; a group such as
                // "Vo_MotherCalling" gets it, while the other groups get no bus.
                group.AddComponent<MasterAudioGroup>().busName = name.StartsWith("Vo_") ? "Quests" : null;
                group.AddComponent<SoundGroupVariation>().clipLength = 3f;
            }
            ui.AddComponent<FlurryAnalitycs>();
            ui.AddComponent<QuestSystem>();
            ui.AddComponent<OfferController>();
            Make.Add<PrefabManager>(ui, ("CharactersPrefabs", Locations.Characters()));
            // Fields are filled by name, so each string must match a UIController field.
            Make.Add<UIController>(ui,
                ("_faderPrefab", Fader("Fader")),
                ("_faderAnimalsPrefab", Fader("FaderAnimals")),
                ("_loadingCirclePrefab", Make.Template("LoadingCircle")),
                ("_blockUI", Make.Ui("BlockUI", ui.transform, false)),
                ("_showLogoTime", 3f),
                ("_localInterfaces", new Interface[]
                {
                    Make.Template<Interface>("ObbevioInterface"),
                    Make.Template<LoadingInterface>("GameLogoInterface"),
                    Make.Template<HeadphonesAdviseInterface>("Headphones_Advise"),
                }));
            // Services parents its music player and banners under this UI root.
            Services.Build(ui);
        }

        private static Fader Fader(string name)
        {
            // The template holds a child "Group" with a CanvasGroup beside its Fader, and the
            // Fader component is what gets returned.
            return Make.Template(name, go =>
            {
                Make.Ui("Group", go.transform).AddComponent<CanvasGroup>();
                go.AddComponent<Fader>();
            }).GetComponent<Fader>();
        }
    }
}
