using System.Linq;
using DRARITEC.DormeNo;
using DRARITEC.DormeNo.SpawnPoints;
using DRARITEC.DormeNo.UI;
using DRARITEC.Interactivity.Character.AnimationEvents;
using UnityEngine;
using UnityEngine.UI;
using Location = DRARITEC.DormeNo.Locations;

namespace Host
{
    /// <summary>
    /// What travel, walking, choosing a character and the offers load or bind: the exit from the
    /// glade to the forest, the characters' walk and the click zones of resting characters, the
    /// character and offer windows, and the debug panel of the gameplay interface.
    /// </summary>
    internal static class LocationJobs
    {
        public static Object[] Windows()
        {
            return new Object[]
            {
                Window<ConfimWindow>("ConfimCharacterWindow", "Confim", "Cancel"),
                MotherCalling(),
                Window<DiscountOfferWindow>("DiscountOfferWindow", "TakeOfferClick", "Close"),
                Window<AlbumOfferWindow>("AlbumOfferWindow", "OpenAlbum", "Close"),
                Window<BuddyPopUp>("BuddyPopUp", "BuyCharacter", "Close"),
                ShopJobs.BuyMeWindow("MartikOfferWindow"),
            };
        }

        /// <summary>
        /// The forest's quest-UI bundle (its quests have no briefing).
        /// </summary>
        public static void Register()
        {
            EngineHost.RegisterAssetBundle("loc_forest_questsui.unity3d");
        }

        /// <summary>
        /// The ground the characters stand on (a character with none under it is put back at the
        /// portal), the exits between the glade and the forest (the way back asks for Leo's
        /// labyrinth), and the glade's guest portal that offers Martik and, once he is bought, leads
        /// to the forest.
        /// </summary>
        public static void BuildLocation(Location location)
        {
            var ground = new GameObject("Terrain") { layer = LayerMask.NameToLayer("Ground") };
            ground.transform.position = new Vector3(0, -1, 0);
            ground.AddComponent<BoxCollider>().size = new Vector3(100, 1, 100);
            if (location != Location.LOC_Glade)
            {
                Exit("ExitToGlade", Location.LOC_Glade, MiniGame.Labyrinth_Leo);
                return;
            }
            Exit("ExitToForest", Location.LOC_Forest, MiniGame.None);

            var portal = new GameObject("GuestPortal");
            portal.transform.position = new Vector3(-8, 0, 0);
            portal.AddComponent<BoxCollider>();
            var spawn = Make.Add<CustomSpawnPoint>(portal, ("_baseLocation", Location.LOC_Forest));
            Locations.Clicked(portal, spawn.Click, SceneInteractiveObjects.None);
        }

        /// <summary>
        /// A trigger zone that runs the gate between the glade and the forest (which asks for the
        /// minigame, if any, before letting the character through) and then the exit; near a
        /// minigame's gate its character's popup shows.
        /// </summary>
        private static void Exit(string name, Location target, MiniGame game)
        {
            var gate = new GameObject(name);
            gate.transform.position = new Vector3(6, 0, 0);
            gate.AddComponent<SphereCollider>().isTrigger = true;
            var zone = Make.Add<SceneInteractiveZone>(gate);
            var test = Make.Add<TestZoneExit>(gate, ("_miniGame", game), ("_transition", new TestZoneExit.Transition { TransitionId = TestZoneExit.TransitionBetweenLocations.BetweenGladeAndForest }));
            var exit = Make.Add<LocationExit>(Make.Ui("LocationExit", gate.transform, true, 0), ("_targetLocation", target), ("_testZoneExit", test));
            zone.OnEnter.AddListener(test.Exit);
            zone.OnEnter.AddListener(exit.Exit);
            if (game != MiniGame.None)
            {
                var near = Make.Ui("ChallengeZone", gate.transform, true, 0);
                var sphere = near.AddComponent<SphereCollider>();
                sphere.radius = 3;
                sphere.isTrigger = true;
                var nearZone = Make.Add<SceneInteractiveZone>(near);
                nearZone.OnEnter.AddListener(test.ChallengeExit);
                nearZone.OnExit.AddListener(test.LeaveChallenge);
            }
        }

        /// <summary>
        /// A character walks by its walk clip's root motion and turns while moving. Once the tree
        /// has fallen (when characters rest at the rest points), a tap on its zone (off while it
        /// is active, and hidden with its graphics) offers it as the active character.
        /// </summary>
        public static void BuildCharacter(GameObject character, CharacterType type)
        {
            character.AddComponent<WalkClip>();
            var animator = character.GetComponent<Animator>();
            animator.behaviours.Add(ScriptableObject.CreateInstance<RotationMode>());
            animator.defaultState = "Locomotion";
            if (PlayerPrefs.GetInt("TreeIsFallen") != 1)
            {
                return;
            }
            var rest = new GameObject("Rest");
            rest.transform.SetParent(character.transform.Find("Graphics"), false);
            rest.AddComponent<SphereCollider>().radius = 1;
            rest.AddComponent<SceneInteractiveZone>();
            rest.AddComponent<RestCharacterInteractive>().InteractiveObjectId = (SceneInteractiveObjects)System.Enum.Parse(typeof(SceneInteractiveObjects), type.ToString());
        }

        /// <summary>
        /// The debug panel's button that unlocks the discount offer, and the cross-promotion
        /// buttons, one shown at a time.
        /// </summary>
        public static void BuildGameplay(GameObject go, GameplayInterface gameplay)
        {
            Make.Button("DebugUnlockDiscountOffer", go.transform, gameplay, "DebugUnlockDiscountOffer");
            var apps = Make.Ui("AppsMult", go.transform, true, 0);
            var offers = new[] { "MultOffer1", "MultOffer2" }.Select(name =>
            {
                var offer = Make.Ui(name, apps.transform, true, 0).AddComponent<MultOffer>();
                Make.Button("Show", offer.transform, offer, "ShowMultBanner");
                return offer.gameObject.AddComponent<Animator>();
            }).ToArray();
            Make.Add<AppsMultController>(apps, ("_btns", offers), ("_time", 60f));
        }

        /// <summary>The mother's call shows the sleeping character's picture: a sprite named after each character.</summary>
        private static GameObject MotherCalling()
        {
            var window = Window<MotherCallingWindow>("MotherCalling");
            Make.Set(window.GetComponent<MotherCallingWindow>(), "_characterSprites", System.Enum.GetNames(typeof(CharacterType)).Select(Make.Sprite).ToArray());
            return window;
        }

        private static GameObject Window<T>(string name, params string[] buttons) where T : Component
        {
            return Make.Template(name, go =>
            {
                go.AddComponent<Animator>();
                var window = go.AddComponent<T>();
                foreach (var method in buttons)
                {
                    Make.Button(method, go.transform, window, method);
                }
                Make.Add<T>(go);
            });
        }

        /// <summary>
        /// The walk clip's root motion: Speed units a second along the character's facing, times
        /// the animator's Forward.
        /// </summary>
        private class WalkClip : MonoBehaviour
        {
            public float Speed = 6f;

            public void Update()
            {
                transform.position += transform.forward * (GetComponent<Animator>().GetFloat("Forward") * Speed * Time.deltaTime);
            }
        }
    }
}
