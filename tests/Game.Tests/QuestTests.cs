/*
 * Tests that the quest system plays a quest line read from files, using scene objects whose ids
 * match the steps. WriteGladeQuests puts a main line and a random line into the location's quest
 * folder under the persistent data path. Boot registers the services the quest system resolves,
 * builds one object per id the steps name, and calls Init for LOC_Glade. The tests then perform
 * the player's actions in step order and count QuestSequenceCompleted raises in the shared Glade
 * record. Progress kept in PlayerPrefs carries the line across a restart and a second Init.
 */
using System.IO;
using System;
using DRARITEC.DormeNo;
using DRARITEC.DormeNo.Quest;
using DRARITEC.DormeNo.UI;
using DRARITEC.DormeNo.View;
using DRARITEC.Flurry;
using DRARITEC.Interactivity.Character;
using DRARITEC.Model;
using DRARITEC.Notifications;
using DRARITEC.TimeManagement;
using DRARITEC.UI;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using UnityEngine.AI;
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
  {""$type"":""DRARITEC.DormeNo.Quest.EnableVisualObjectStep, Game"",""visualObjectId"":""WakeFlower""},
  {""$type"":""DRARITEC.DormeNo.Quest.EnableInteractableObjectTriggerStep, Game"",""interactiveObjectId"":""LocationExit"",""enable"":false},
  {""$type"":""DRARITEC.DormeNo.Quest.DragWithProgressStep, Game"",""interactiveObject"":""Water"",""secondsToDrag"":1},
  {""$type"":""DRARITEC.DormeNo.Quest.DragInteractableStep, Game"",""interactiveObject"":""Water""},
  {""$type"":""DRARITEC.DormeNo.Quest.PlaySoundStep, Game"",""sound"":""Tap""},
  {""$type"":""DRARITEC.DormeNo.Quest.EnergySwitchStep, Game"",""isOn"":false},
  {""$type"":""DRARITEC.DormeNo.Quest.MoveNavmeshObjectStep, Game"",""objectToMove"":""Pandiga"",""targetPosition"":{""x"":3.0,""y"":0.0,""z"":0.0}}
]";

        // A random quest, offered four hours after the main line is done; its first step moves an
        // object that this location doesn't hold.
        private const string RandomLine = @"[
  {""$type"":""DRARITEC.DormeNo.Quest.ChangeObjectTransformStep, Game"",""objectToChange"":""FallenTree""},
  {""$type"":""DRARITEC.DormeNo.Quest.ClickInteractableStep, Game"",""interactableObjectId"":""Treasure""}
]";

        /// <summary>
        /// A settable time source, registered in Boot as ICurrentTimeProvider, so the random-quest
        /// test can skip hours by assigning CurrentTimeUtc instead of waiting.
        /// </summary>
        private class Clock : ICurrentTimeProvider
        {
            /// <summary>
            /// A fixed start, so the hours between Init calls are only the increments the test
            /// adds.
            /// </summary>
            public DateTime CurrentTimeUtc { get; set; } = new DateTime(2026, 1, 1, 10, 0, 0, DateTimeKind.Utc);
        }

        /// <summary>
        /// Holds everything Boot created, so a test can act on each object and inspect it
        /// afterwards.
        /// </summary>
        private class Glade
        {
            public QuestSystem QuestSystem;
            /// <summary>
            /// Each field is named after the SceneInteractiveObjects id it carries, and its type
            /// gives the input its step expects: click, drag or press-and-release.
            /// </summary>
            public UserInputClickInteractiveObject Berry, Bush1, Bush2;
            public UserInputDragInteractiveObject Water;
            public UserInputClickInteractiveObject Ground, Treasure;
            public UserInputReleaseInteractiveObject Plant;
            public VisualObject WakeFlower;
            /// <summary>
            /// Target of the EnableInteractableObjectTriggerStep; the tests read its collider to
            /// see the trigger state.
            /// </summary>
            public SceneInteractiveZone ExitZone;
            public VisualObject Pandiga;
            public Clock Clock;
            /// <summary>
            /// Raised only by the QuestSequenceCompleted handler that Boot subscribes.
            /// </summary>
            public int Completed;
        }

        /// <summary>
        /// Writes both lines under Quests/LOC_Glade in the persistent data folder, which follows
        /// the folder Engine.Start returns, so Engine.Start must run first.
        /// </summary>
        private static void WriteGladeQuests()
        {
            var folder = Path.Combine(Application.persistentDataPath, "Quests", "LOC_Glade");
            // CreateDirectory does nothing when the folder already exists, so a second write in
            // one test is harmless.
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "Main.txt"), GladeLine);
            File.WriteAllText(Path.Combine(folder, "Random.txt"), RandomLine);
        }

        /// <summary>
        /// A component the quest path resolves but does not drive, kept from waking.
        /// </summary>
        private static T Asleep<T>() where T : Component
        {
            // The object is made inactive before AddComponent, so the component does not wake and
            // runs none of its own setup.
            var go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            return go.AddComponent<T>();
        }

        private static T Interactive<T>(SceneInteractiveObjects id, params Type[] components) where T : VisualObject
        {
            // The extra component types are added by the constructor while the object is still
            // active; the object is switched off right after, so the rest of the setup finishes
            // before the visual object wakes.
            var go = new GameObject(id.ToString(), components);
            go.SetActive(false);
            // The WakeFlower check looks for this child's active state, so enabling and disabling
            // act on Graphics.
            new GameObject("Graphics").transform.SetParent(go.transform);
            // The tests read Collider.enabled to see whether an object still takes input, for
            // example Berry after its click step.
            go.AddComponent<BoxCollider>();
            var visualObject = go.AddComponent<T>();
            // Set while inactive, so anything reading the id when the object wakes already sees
            // it.
            visualObject.InteractiveObjectId = id;
            // The inspector's part: serialized events are never null.
            if (visualObject is UserInputClickInteractiveObject)
                Host.Make.Set(visualObject, "clickEvents", new UnityEvent());
            var drag = visualObject as UserInputDragInteractiveObject;
            if (drag != null)
            {
                drag.OnDragActions = new UnityEvent();
                drag.DropActions = new UnityEvent();
            }
            // Activated last, after the events and id are in place.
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
            // The scene builder is cast to Container so the test can register instances the quest
            // path resolves.
            var container = (Container) SceneObject.Builder;
            container.RegisterInstance<BaseUiController>(Asleep<UIController>());
            container.RegisterInstance(Asleep<LocationView>());
            container.RegisterInstance(Asleep<NotificationManager>());
            var clock = new Clock();
            // The quest system reads time from here, which lets the random-quest test move the
            // clock.
            container.RegisterInstance<ICurrentTimeProvider>(clock);
            // Matches the locationName of the line's SaveStep.
            container.Resolve<GameModel>().CurrentLocation = Locations.LOC_Glade;
            // The EnergySwitchStep acts on this active character; the first test reads its energy
            // afterwards.
            container.Resolve<GameModel>().ChangeCharacter(CharacterType.Leo);

            var glade = new Glade
            {
                Clock = clock,
                Berry = Interactive<UserInputClickInteractiveObject>(SceneInteractiveObjects.Berry),
                Bush1 = Interactive<UserInputClickInteractiveObject>(SceneInteractiveObjects.Bush1),
                Bush2 = Interactive<UserInputClickInteractiveObject>(SceneInteractiveObjects.Bush2),
                Water = Interactive<UserInputDragInteractiveObject>(SceneInteractiveObjects.Water),
                Ground = Interactive<UserInputClickInteractiveObject>(SceneInteractiveObjects.Ground),
                Treasure = Interactive<UserInputClickInteractiveObject>(SceneInteractiveObjects.Treasure),
                Plant = Interactive<UserInputReleaseInteractiveObject>(SceneInteractiveObjects.Plant),
                WakeFlower = Interactive<VisualObject>(SceneInteractiveObjects.WakeFlower),
                Pandiga = Interactive<VisualObject>(SceneInteractiveObjects.Pandiga, typeof(NavMeshAgent), typeof(NavmeshMovingObject)),
                ExitZone = new GameObject("ExitZone").AddComponent<SceneInteractiveZone>(),
                QuestSystem = new GameObject("UIController").AddComponent<QuestSystem>(),
            };
            // Starts hidden, so the EnableVisualObjectStep's effect shows as Graphics becoming
            // active.
            glade.WakeFlower.Disable();
            // LocationExit is the interactiveObjectId that the trigger step disables.
            glade.ExitZone.InteractiveObjectId = SceneInteractiveObjects.LocationExit;
            // Subscribed before Init, so a completion during the line is counted.
            glade.QuestSystem.QuestSequenceCompleted += () => glade.Completed++;
            // One frame before Init, so the objects created above have started.
            EngineHost.RunFrames(1);
            glade.QuestSystem.Init("LOC_Glade");
            return glade;
        }

        /// <summary>
        /// Plays steps 3 to 12 after the Berry click and the automatic SaveStep. The sound, energy
        /// and visual-object steps need no input and advance on their own between the actions.
        /// </summary>
        private static void PlayAfterBerry(Glade glade)
        {
            // The OrderedClickInteractableStep needs Bush1 before Bush2, the order of its
            // interactableObjectIds.
            glade.Bush1.ClickInteractiveObject();
            glade.Bush2.ClickInteractiveObject();
            glade.Water.OnDropped(glade.Ground);
            glade.Plant.PressInteractiveObject();
            // 1.1 s is longer than secondsToHold 1, so the hold completes even with whole frames.
            EngineHost.RunSeconds(1.1f);
            glade.Water.OnDragStarted();
            // Again 1.1 s against secondsToDrag 1 for the DragWithProgressStep.
            EngineHost.RunSeconds(1.1f);
            // The release and drop end the drag for the DragInteractableStep that follows.
            glade.Water.ReleaseInteractiveObject();
            glade.Water.OnDropped(glade.Ground);
            // Two seconds for the remaining automatic steps and for Pandiga's navmesh move.
            EngineHost.RunSeconds(2f);
        }

        [Fact]
        public void QuestLineFromFileCompletesByUsingItsObjects()
        {
            Engine.Start();
            WriteGladeQuests();
            var glade = Boot();

            glade.Berry.ClickInteractiveObject();
            PlayAfterBerry(glade);

            Assert.Equal(1, glade.Completed);
            Assert.False(glade.Berry.GetComponent<Collider>().enabled);
            // Active again although Boot disabled it, which shows the EnableVisualObjectStep ran.
            Assert.True(glade.WakeFlower.transform.Find("Graphics").gameObject.activeSelf);
            Assert.False(glade.ExitZone.GetComponent<Collider>().enabled);
            Assert.Equal(new Vector3(3, 0, 0), glade.Pandiga.transform.position);
            // Zero after the step with isOn false.
            Assert.Equal(0f, Engine.Resolve<GameModel>().ActiveCharacter.Energy.Amount);
            // On completion the completed key is written and the in-progress key is removed.
            Assert.True(PlayerPrefs.HasKey("LOC_GladeQuestsCompleted"));
            Assert.False(PlayerPrefs.HasKey("LOC_GladeQuests"));
        }

        [Fact]
        public void SavedProgressResumesAfterRestart()
        {
            Engine.Start();
            WriteGladeQuests();
            // Only the Berry click is done; the SaveStep after it stores the progress.
            Boot().Berry.ClickInteractiveObject();

            // Reset stands for a restart: the scene is gone, but PlayerPrefs and the quest files
            // stay.
            EngineHost.Reset();
            var glade = Boot();
            // The line must resume at the bushes; a line restarted at Berry would never complete
            // here, leaving Completed at 0.
            PlayAfterBerry(glade);

            Assert.Equal(1, glade.Completed);
        }

        [Fact]
        public void ReenteringTheLocationBeforeAnyStepIsDoneKeepsTheLine()
        {
            Engine.Start();
            WriteGladeQuests();
            var glade = Boot();

            // A second Init before any step is done must keep the line at its first step, so the
            // Berry click still advances it.
            glade.QuestSystem.Init("LOC_Glade");
            glade.Berry.ClickInteractiveObject();
            PlayAfterBerry(glade);

            Assert.Equal(1, glade.Completed);
        }

        [Fact]
        public void RandomQuestIsOfferedFourHoursAfterTheMainLine()
        {
            Engine.Start();
            WriteGladeQuests();
            var glade = Boot();
            glade.Berry.ClickInteractiveObject();
            PlayAfterBerry(glade);

            // Three hours is under four, so Init offers no random quest and the Treasure click
            // completes nothing.
            glade.Clock.CurrentTimeUtc += TimeSpan.FromHours(3);
            glade.QuestSystem.Init("LOC_Glade");
            glade.Treasure.ClickInteractiveObject();
            Assert.Equal(1, glade.Completed);

            // Now five hours have passed since the main line ended. The FallenTree step does not
            // hold the sequence, because this single Treasure click completes it and Completed
            // becomes 2.
            glade.Clock.CurrentTimeUtc += TimeSpan.FromHours(2);
            glade.QuestSystem.Init("LOC_Glade");
            glade.Treasure.ClickInteractiveObject();
            Assert.Equal(2, glade.Completed);

            // The location's only random quest is offered again.
            glade.Clock.CurrentTimeUtc += TimeSpan.FromHours(5);
            // Five more hours, again past four, and the same random quest runs a third time.
            glade.QuestSystem.Init("LOC_Glade");
            glade.Treasure.ClickInteractiveObject();
            Assert.Equal(3, glade.Completed);
        }
    }
}
