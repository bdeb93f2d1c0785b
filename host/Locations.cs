using System;
using System.Linq;
using DRARITEC.DormeNo;
using DRARITEC.DormeNo.UI;
using DRARITEC.DormeNo.View;
using DRARITEC.Interactivity.Character;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;

namespace Host
{
    /// <summary>
    /// One scene per location, with its LocationView, camera, rest points and the interactive objects
    /// its quest file names; and the character prefabs the LocationView spawns.
    /// </summary>
    internal static class Locations
    {
        public static readonly DRARITEC.DormeNo.Locations[] Built = { DRARITEC.DormeNo.Locations.LOC_Glade, DRARITEC.DormeNo.Locations.LOC_Forest };

        public static void Register()
        {
            foreach (var location in Built)
            {
                EngineHost.RegisterScene(location.ToString(), () => BuildLocation(location));
            }
        }

        public static CharacterView[] Characters()
        {
            return Enum.GetValues(typeof(CharacterType)).Cast<CharacterType>().Select(type => EngineHost.BuildPrefab(type.ToString(), go =>
            {
                var graphics = new GameObject("Graphics");
                graphics.transform.SetParent(go.transform, false);
                graphics.AddComponent<SkinnedMeshRenderer>();
                go.AddComponent<CapsuleCollider>();
                go.AddComponent<NavMeshAgent>();
                go.AddComponent<Animator>();
                go.AddComponent<PlayerAgent>();
                go.AddComponent<CharacterView>().CharacterType = type;
                LocationJobs.BuildCharacter(go, type);
            }).GetComponent<CharacterView>()).ToArray();
        }

        private static void BuildLocation(DRARITEC.DormeNo.Locations location)
        {
            var camera = new GameObject("Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            Make.Add<FollowTargetAutoOffset>(camera);
            camera.transform.position = new Vector3(0, 0, -10);
            new GameObject("LocationView").AddComponent<LocationView>();
            // A rest point in a row for each character that is not active.
            for (var i = 0; i < 8; i++)
            {
                var rest = new GameObject("RestPoint" + i);
                rest.transform.position = new Vector3(-10.5f + 3 * i, 0, 6);
                rest.AddComponent<NavMeshObstacle>();
                rest.AddComponent<HomePosition>().Location = location;
            }
            Interactive<UserInputClickInteractiveObject>(SceneInteractiveObjects.Berry, -4);
            Interactive<UserInputDragInteractiveObject>(SceneInteractiveObjects.Water, -2, ("_dragObjectGraphics", true));
            Interactive<UserInputClickInteractiveObject>(SceneInteractiveObjects.Ground, 0);
            Interactive<UserInputReleaseInteractiveObject>(SceneInteractiveObjects.Plant, 2);
            Interactive<VisualObject>(SceneInteractiveObjects.WakeFlower, 4);
            LocationJobs.BuildLocation(location);
            AlbumJobs.SecretChest(6);
            MinigameWindows.StartPoint(MiniGame.Labyrinth_Leo, SceneInteractiveObjects.MinigameGlade, -6);
        }

        private static void Interactive<T>(SceneInteractiveObjects id, float x, params (string, object)[] set) where T : VisualObject
        {
            Make.Add<T>(Prop(id.ToString(), x), set.Append(("InteractiveObjectId", id)).ToArray());
        }

        /// <summary>An object of the location at (x, 3): its graphics and a collider.</summary>
        public static GameObject Prop(string name, float x)
        {
            var go = new GameObject(name);
            go.transform.position = new Vector3(x, 3, 0);
            new GameObject("Graphics").transform.SetParent(go.transform, false);
            go.AddComponent<BoxCollider>();
            return go;
        }

        /// <summary>A tap on the object calls the action (its click event, as the inspector binds it).</summary>
        public static void Clicked(GameObject go, UnityAction action, SceneInteractiveObjects id)
        {
            var click = new UnityEvent();
            click.AddListener(action);
            Make.Add<UserInputClickInteractiveObject>(go, ("clickEvents", click), ("InteractiveObjectId", id));
        }
    }
}
