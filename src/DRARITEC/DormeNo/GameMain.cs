/*
 * Builds the dependency container when the boot object wakes. Scene objects are bound by name,
 * services are shared singletons and settings assets are bound to asset paths. Sticker packs and
 * quest steps are bound as plain types. The purchase processor is resolved only after every
 * registration is in place. On pause and on quit, the game state is written through the same
 * container. The component also acts as the container's source for the Labyrinth and its control.
 */
using System.Linq;
using DRARITEC.Album;
using DRARITEC.Audio;
using DRARITEC.Banner;
using DRARITEC.Config;
using DRARITEC.DormeNo.Data;
using DRARITEC.DormeNo.InAppPurchase;
using DRARITEC.DormeNo.Minigames;
using DRARITEC.DormeNo.Notifications;
using DRARITEC.DormeNo.Quest;
using DRARITEC.DormeNo.UI;
using DRARITEC.DormeNo.View;
using DRARITEC.Model;
using DRARITEC.Notifications;
using DRARITEC.State;
using DRARITEC.TimeManagement;
using DRARITEC.UI;
using UnityDI;
using UnityDI.Providers;
using UnityDI.SceneObjectBinding;
using UnityEngine;

namespace DRARITEC.DormeNo
{
    /// <summary>
    /// Composition root held by the boot scene: creates the container before any SceneObject wakes,
    /// registers the services, starts the purchases, and saves the game state on pause and on quit.
    /// </summary>
    public class GameMain : MonoBehaviour, IObjectProvider<Labyrinth>, IObjectProvider<ILabyrinthControl>
    {
        /// <summary>
        /// Set by the debug tools that wipe the saved data, so quitting does not write it back.
        /// </summary>
        public static bool DontSaveOnQuit;

        /// <summary>
        /// Owned for the app's lifetime; Save resolves from it long after Awake.
        /// </summary>
        private SceneObjectBuilder _container;

        public static void ClearPlayerPrefs()
        {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
        }

        public void Awake()
        {
            // Kept across scene loads, so it is still there to save on pause and on quit.
            DontDestroyOnLoad(gameObject);
            _container = new SceneObjectBuilder();
            // These four types are all bound to the one scene object name "UIController".
            _container.RegisterSceneObject<BaseUiController>("UIController");
            _container.RegisterSceneObject<QuestSystem>("UIController");
            _container.RegisterSceneObject<OfferController>("UIController");
            _container.RegisterSceneObject<PrefabManager>("UIController");
            _container.RegisterSceneObject<NotificationManager>("NotificationManager");
            _container.RegisterSceneObject<SceneController>("SceneController");
            _container.RegisterSceneObject<MediaPlayerFullScreenCtrl>("MediaPlayerFullScreenCtrl");
            _container.RegisterSceneObject<LocationView>("LocationView");
            _container.RegisterSceneObject<Camera>("Camera");
            // No scene name here: the explicit GetObject below supplies the Labyrinth when it is
            // resolved.
            _container.RegisterProvider<Labyrinth>(this);
            _container.RegisterProvider<ILabyrinthControl>(this);

            // Singletons: each Resolve of one type gives the same instance. Save depends on this,
            // because it resolves GameModel again and must get the live state rather than a fresh
            // model.
            _container.RegisterSingleton<IStateSerializer, FileStateSerializer>();
            _container.RegisterSingleton<IAlbumSerializer, FileAlbumSerializer>();
            _container.RegisterSingleton<GameModel>();
            _container.RegisterSingleton<IInAppPurchases, InAppPurchases>();
            _container.RegisterSingleton<PurchaseProcessor>();
            _container.RegisterSingleton<AlbumState>();
            _container.RegisterSingleton<RemoteConfigSystem>();
            _container.RegisterSingleton<QualityManager>();
            _container.RegisterSingleton<RestPointController>();
            _container.RegisterSingleton<AudioSettings>();
            _container.RegisterSingleton<ICurrentTimeProvider, CurrentTimeProvider>();
            _container.RegisterSingleton<IRuntimeTimer, RuntimeTimer>();
            _container.RegisterSingleton<RelocationController>();
            _container.RegisterSingleton<BannerManager>();
            _container.RegisterSingleton<DailyRewardController>();

            _container.RegisterResource<GameSettings, GameSettings>("Settings/GameSettings");
            _container.RegisterResource<CharacterConfig, CharacterConfig>("Settings/CharacterConfig");
            _container.RegisterResource<BaseMinigameConfig, BaseMinigameConfig>("Settings/BaseMinigameConfig");
            _container.RegisterResource<OfferConfig, OfferConfig>("Settings/OfferConfig");
            _container.RegisterResource<LocBounds, LocBounds>("Settings/LocBounds");
            _container.RegisterResource<LocLightPowerConfig, LocLightPowerConfig>("Settings/LocLightPowerConfig");
            _container.RegisterResource<AlbumSettings, AlbumSettings>("Settings/AlbumSettings");
            _container.RegisterResource<InAppSettings, InAppSettings>("Settings/InAppSettings");
            _container.RegisterResource<MemoryConfig, MemoryConfig>("MemoryConfig");

            // Each pack and each quest step keeps its own data, so every Resolve gives a new one.
            _container.RegisterType<StickersPack, RandomStickerPack>("RandomStickerPack");
            _container.RegisterType<StickersPack, PremiumStickerPack>("PremiumStickerPack");
            _container.RegisterType<StickersPack, StaticStickerPack>("StaticStickerPack");
            // Reflection finds the RegisterType overload with a single generic parameter. This
            // lets each quest step class be registered without naming it in code. First throws if
            // no such overload exists.
            var registerType = typeof(Container).GetMethods().First(m => m.Name == "RegisterType" && m.GetGenericArguments().Length == 1);
            // Only concrete classes from the assembly that declares IQuestStep are taken;
            // interfaces and abstract bases are skipped.
            foreach (var type in typeof(IQuestStep).Assembly.GetTypes().Where(t => typeof(IQuestStep).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract))
            {
                // Calls RegisterType<T> for the found class, with null as the overload's single
                // argument.
                registerType.MakeGenericMethod(type).Invoke(_container, new object[] { null });
            }

            // Resolved last, so every dependency it may need is already registered when Init runs.
            _container.Resolve<PurchaseProcessor>().Init();
        }

        public void OnApplicationPause(bool pause)
        {
            // Saves only when the app goes to the background; resuming passes false and does
            // nothing.
            if (pause)
            {
                Save();
            }
        }

        public void OnApplicationQuit()
        {
            if (!DontSaveOnQuit)
            {
                Save();
            }
        }

        private void Save()
        {
            // Writes whatever GameState the shared model holds at this moment.
            _container.Resolve<IStateSerializer>().Save(_container.Resolve<GameModel>().GameState);
        }

        Labyrinth IObjectProvider<Labyrinth>.GetObject(Container container)
        {
            // Searched anew on each resolve; null if no Labyrinth is in the loaded scenes.
            return FindObjectOfType<Labyrinth>();
        }

        ILabyrinthControl IObjectProvider<ILabyrinthControl>.GetObject(Container container)
        {
            // Each resolve gets a new mouse-driven control.
            return new MouseLabyrinthControl();
        }
    }
}
