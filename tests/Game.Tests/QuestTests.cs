using System.IO;
using DRARITEC.DormeNo;
using DRARITEC.DormeNo.Quest;
using DRARITEC.DormeNo.UI;
using DRARITEC.DormeNo.View;
using DRARITEC.Flurry;
using DRARITEC.Model;
using DRARITEC.Notifications;
using DRARITEC.UI;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace Game.Tests
{
    public class QuestTests
    {
        // A main quest line as the quest files hold it: steps with "$type" and camelCase fields.
        private const string GladeLine = @"[
  {""$type"":""DRARITEC.DormeNo.Quest.ClickInteractableStep, Game"",""interactableObjectId"":""Berry"",""isCompleted"":false},
  {""$type"":""DRARITEC.DormeNo.Quest.SaveStep, Game"",""locationName"":""LOC_Glade""},
  {""$type"":""DRARITEC.DormeNo.Quest.OrderedClickInteractableStep, Game"",""interactableObjectIds"":[""Bush1"",""Bush2""]},
  {""$type"":""DRARITEC.DormeNo.Quest.DropInteractableStep, Game"",""interactiveObject"":""Water"",""dropTargetId"":""Ground""},
  {""$type"":""DRARITEC.DormeNo.Quest.PressInteractableStep, Game"",""interactableObjectId"":""Plant"",""secondsToHold"":1},
  {""$type"":""DRARITEC.DormeNo.Quest.EnableVisualObjectStep, Game"",""visualObjectId"":""WakeFlower""}
]";

        private class Glade
        {
            public QuestSystem QuestSystem;
            public UserInputClickInteractiveObject Berry, Bush1, Bush2;
            public UserInputDragInteractiveObject Water;
            public UserInputClickInteractiveObject Ground;
            public UserInputReleaseInteractiveObject Plant;
            public VisualObject WakeFlower;
            public bool Completed;
        }

        private static void WriteQuestLine(string location, string json)
        {
            var folder = Path.Combine(Application.persistentDataPath, "Quests", location);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "Main.txt"), json);
        }

        /// <summary>
        /// A component the quest path resolves but does not drive, kept from waking.
        /// </summary>
        private static T Asleep<T>() where T : Component
        {
            var go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            return go.AddComponent<T>();
        }

        private static T Interactive<T>(SceneInteractiveObjects id) where T : VisualObject
        {
            var go = new GameObject(id.ToString());
            go.SetActive(false);
            new GameObject("Graphics").transform.SetParent(go.transform);
            go.AddComponent<BoxCollider>();
            var visualObject = go.AddComponent<T>();
            visualObject.InteractiveObjectId = id;
            // The inspector's part: serialized events are never null.
            if (visualObject is UserInputClickInteractiveObject)
                Engine.Set(visualObject, "clickEvents", new UnityEvent());
            var drag = visualObject as UserInputDragInteractiveObject;
            if (drag != null)
            {
                drag.OnDragActions = new UnityEvent();
                drag.DropActions = new UnityEvent();
            }
            go.SetActive(true);
            return visualObject;
        }

        /// <summary>
        /// The composition root registers what the quest system and its steps resolve; the test
        /// adds the location's interactive objects and starts the LOC_Glade line.
        /// </summary>
        private static Glade Boot()
        {
            new GameObject("Camera").AddComponent<Camera>();
            new GameObject("Flurry").AddComponent<FlurryAnalitycs>();
            new GameObject("GameMain").AddComponent<GameMain>();
            var container = (Container) SceneObject.Builder;
            container.RegisterInstance<BaseUiController>(Asleep<UIController>());
            container.RegisterInstance(Asleep<LocationView>());
            container.RegisterInstance(Asleep<NotificationManager>());
            container.Resolve<GameModel>().CurrentLocation = Locations.LOC_Glade;

            var glade = new Glade
            {
                Berry = Interactive<UserInputClickInteractiveObject>(SceneInteractiveObjects.Berry),
                Bush1 = Interactive<UserInputClickInteractiveObject>(SceneInteractiveObjects.Bush1),
                Bush2 = Interactive<UserInputClickInteractiveObject>(SceneInteractiveObjects.Bush2),
                Water = Interactive<UserInputDragInteractiveObject>(SceneInteractiveObjects.Water),
                Ground = Interactive<UserInputClickInteractiveObject>(SceneInteractiveObjects.Ground),
                Plant = Interactive<UserInputReleaseInteractiveObject>(SceneInteractiveObjects.Plant),
                WakeFlower = Interactive<VisualObject>(SceneInteractiveObjects.WakeFlower),
                QuestSystem = new GameObject("UIController").AddComponent<QuestSystem>(),
            };
            glade.WakeFlower.Disable();
            glade.QuestSystem.QuestSequenceCompleted += () => glade.Completed = true;
            EngineHost.RunFrames(1);
            glade.QuestSystem.Init("LOC_Glade");
            return glade;
        }

        private static void ClickBerry(Glade glade)
        {
            glade.Berry.ClickInteractiveObject();
        }

        private static void PlayAfterBerry(Glade glade)
        {
            glade.Bush1.ClickInteractiveObject();
            glade.Bush2.ClickInteractiveObject();
            glade.Water.OnDropped(glade.Ground);
            glade.Plant.PressInteractiveObject();
            EngineHost.RunSeconds(1.1f);
        }

        [Fact]
        public void QuestLineFromFileCompletesByUsingItsObjects()
        {
            Engine.Start();
            WriteQuestLine("LOC_Glade", GladeLine);
            var glade = Boot();

            ClickBerry(glade);
            PlayAfterBerry(glade);

            Assert.True(glade.Completed);
            Assert.True(glade.WakeFlower.transform.Find("Graphics").gameObject.activeSelf);
            Assert.True(PlayerPrefs.HasKey("LOC_GladeQuestsCompleted"));
            Assert.False(PlayerPrefs.HasKey("LOC_GladeQuests"));
        }

        [Fact]
        public void SavedProgressResumesAfterRestart()
        {
            Engine.Start();
            WriteQuestLine("LOC_Glade", GladeLine);
            ClickBerry(Boot());

            EngineHost.Reset();
            var glade = Boot();
            PlayAfterBerry(glade);

            Assert.True(glade.Completed);
        }

        [Fact]
        public void ReenteringTheLocationBeforeAnyStepIsDoneKeepsTheLine()
        {
            Engine.Start();
            WriteQuestLine("LOC_Glade", GladeLine);
            var glade = Boot();

            glade.QuestSystem.Init("LOC_Glade");
            ClickBerry(glade);
            PlayAfterBerry(glade);

            Assert.True(glade.Completed);
        }
    }
}
