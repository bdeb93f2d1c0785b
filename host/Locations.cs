using System;
using System.Linq;
using DRARITEC.DormeNo;
using DRARITEC.DormeNo.UI;
using DRARITEC.DormeNo.View;
using DRARITEC.Interactivity.Character;
using UnityEngine;
using UnityEngine.AI;

namespace Host
{
    /// <summary>
    /// One scene per location, with its LocationView, camera, rest points and the interactive objects
    /// its quest file names; and the character prefabs the LocationView spawns.
    /// </summary>
    internal static class Locations
    {
        public static void Register()
        {
            foreach (var location in new[] { DRARITEC.DormeNo.Locations.LOC_Glade })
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
            }).GetComponent<CharacterView>()).ToArray();
        }

        private static void BuildLocation(DRARITEC.DormeNo.Locations location)
        {
            new GameObject("Camera").AddComponent<Camera>();
            new GameObject("LocationView").AddComponent<LocationView>();
            for (var i = 0; i < 4; i++)
            {
                var rest = new GameObject("RestPoint" + i);
                rest.AddComponent<NavMeshObstacle>();
                rest.AddComponent<HomePosition>().Location = location;
            }
            Interactive<UserInputClickInteractiveObject>(SceneInteractiveObjects.Berry);
            Interactive<UserInputDragInteractiveObject>(SceneInteractiveObjects.Water);
            Interactive<UserInputClickInteractiveObject>(SceneInteractiveObjects.Ground);
            Interactive<UserInputReleaseInteractiveObject>(SceneInteractiveObjects.Plant);
            Interactive<VisualObject>(SceneInteractiveObjects.WakeFlower);
        }

        private static void Interactive<T>(SceneInteractiveObjects id) where T : VisualObject
        {
            var go = new GameObject(id.ToString());
            new GameObject("Graphics").transform.SetParent(go.transform, false);
            go.AddComponent<BoxCollider>();
            go.AddComponent<T>().InteractiveObjectId = id;
        }
    }
}
