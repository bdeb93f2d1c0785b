using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DRARITEC.Banner;
using DRARITEC.DormeNo;
using DRARITEC.DormeNo.InAppPurchase;
using DRARITEC.DormeNo.Minigames;
using DRARITEC.DormeNo.Model;
using DRARITEC.Model;
using DRARITEC.State;
using DRARITEC.UI;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class MinigameTests
    {
        private GameModel _model;
        private SceneObjectBuilder _builder;
        private int _done;

        /// <summary>
        /// The services a minigame resolves, with the result window in the UI bundle, and the
        /// tutorial of the game marked as done.
        /// </summary>
        private void Services(MiniGame game)
        {
            Engine.Start();
            _builder = new SceneObjectBuilder();
            _model = new GameModel { StateSerializer = new FileStateSerializer() };
            _model.OnInjected();
            _model.GameState.Characters[0].IsActive = true;
            _builder.RegisterInstance(_model);
            _builder.RegisterInstance(Resources.Load<BaseMinigameConfig>("Settings/BaseMinigameConfig"));
            _builder.RegisterInstance<RelocationController>(null);
            _builder.RegisterInstance<IInAppPurchases>(null);
            _builder.RegisterInstance<BannerManager>(null);
            _builder.RegisterInstance<DRARITEC.Album.AlbumState>(null);
            _builder.RegisterInstance<UnityDI.Container>(_builder);
            new GameObject("Flurry").AddComponent<DRARITEC.Flurry.FlurryAnalitycs>();

            var uiObject = new GameObject("UI", typeof(RectTransform));
            uiObject.SetActive(false);
            var ui = uiObject.AddComponent<BaseUiController>();
            _builder.RegisterInstance(ui);
            var window = EngineHost.BuildPrefab("MinigameResultScreen_end", go =>
            {
                go.AddComponent<RectTransform>();
                var result = go.AddComponent<EndBriefWindow>();
                Set(result, "_scoreLabel", Child<Text>(go, "Score"));
                Set(result, "_progressFill", Child<Image>(go, "Progress"));
                Child<ResultScreenAnimationProxy>(go, "Animation");
            });
            EngineHost.RegisterAssetBundle("ui.unity3d", window);
            typeof(BaseUiController).GetProperty("BundleUi").SetValue(ui, AssetBundle.LoadFromFile("ui.unity3d"));
            PlayerPrefs.SetInt(game + "TutorialComplete", 1);
            PlayerPrefs.SetInt(game + "TutorialCompleted", 1);
        }

        private void Watch(MinigameBase minigame)
        {
            minigame.MinigameDone += m => _done++;
        }

        private int SavedScore(MiniGame game) => _model.GameState.Games.First(g => g.MiniGameType == game).Score;

        private static T Child<T>(GameObject parent, string name) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent.transform);
            return go.AddComponent<T>();
        }

        private static ScorePanel ScorePanel(GameObject parent)
        {
            var panel = Child<ScorePanel>(parent, "ScorePanel");
            Set(panel, "_scoreText", Child<Text>(panel.gameObject, "Score"));
            Set(panel, "_stepText", Child<Text>(panel.gameObject, "Steps"));
            Set(panel, "_hearts", Enumerable.Range(0, 3).Select(i => new GameObject("Heart" + i)).ToArray());
            return panel;
        }

        private static Sprite[] Sprites(int count) =>
            Enumerable.Range(0, count).Select(i => Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero)).ToArray();

        /// <summary>Sets a serialized field, declared on the type or a base type.</summary>
        private static void Set(object target, string field, object value)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var f = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    f.SetValue(target, value);
                    return;
                }
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        private static T Get<T>(object target, string field)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var f = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null) return (T)f.GetValue(target);
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        [Fact]
        public void Memory_PairsScoreUntilTheStepsRunOut()
        {
            Services(MiniGame.Memory_Leo);
            _builder.RegisterInstance(Resources.Load<MemoryConfig>("MemoryConfig"));
            var cardPrefab = EngineHost.BuildPrefab("Card", go =>
            {
                go.AddComponent<RectTransform>();
                go.AddComponent<Animator>();
                var c = go.AddComponent<MemoryCard>();
                Set(c, "cardBack", Child<RectTransform>(go, "Back").gameObject);
                Set(c, "card", Child<RectTransform>(go, "Front").gameObject);
                Set(c, "character", Child<Image>(go, "Character"));
            });
            var root = new GameObject("Memory", typeof(RectTransform));
            root.SetActive(false);
            var memory = root.AddComponent<MemoryController>();
            var tutorial = root.AddComponent<MemoryTutorial>();
            Set(tutorial, "tutorialTarget", Child<RectTransform>(root, "Target").transform);
            Set(memory, "currentGame", MiniGame.Memory_Leo);
            Set(memory, "originalCard", cardPrefab.GetComponent<MemoryCard>());
            Set(memory, "images", Sprites(6));
            Set(memory, "specialCard", Sprites(3));
            Set(memory, "gameParent", Child<RectTransform>(root, "Board").transform);
            Set(memory, "gameGrid", Child<GridLayoutGroup>(root, "Grid"));
            Set(memory, "_scorePanel", ScorePanel(root));
            Watch(memory);
            root.SetActive(true);
            EngineHost.RunSeconds(2);

            // Level 1: three pairs on six cards, found by id.
            foreach (var pair in memory.MemoryCards.GroupBy(c => c.Id).ToList())
            {
                foreach (var card in pair)
                {
                    card.OnMouseDown();
                }
                EngineHost.RunSeconds(1);
            }
            EngineHost.RunSeconds(2);
            Assert.Equal(9, memory.MemoryCards.Count);

            // Level 2: wrong pairs only, until its twelve steps are spent.
            for (int i = 0; i < 12 && _done == 0; i++)
            {
                var cards = memory.MemoryCards.Where(c => c.IsActive && !c.IsSpecialCard).ToList();
                cards.First().OnMouseDown();
                cards.First(c => c.Id != cards.First().Id).OnMouseDown();
                EngineHost.RunSeconds(1);
            }
            EngineHost.RunSeconds(1);

            Assert.Equal(1, _done);
            Assert.Equal(3, SavedScore(MiniGame.Memory_Leo));
        }
        /// <summary>Holds the pointer down on the pad and moves it toward direction for seconds.</summary>
        private static void Steer(GameObject pad, Vector2 direction, float seconds)
        {
            var from = new Vector2(500, 500);
            EngineHost.Drag(pad, from, from + direction * 150, (int)(seconds * 30));
            EngineHost.RunFrames(1);
        }

        [Fact]
        public void Labyrinth_HeroWalksToTheExitAndTheBackButtonEndsTheGame()
        {
            Services(MiniGame.Labyrinth_Leo);
            _builder.RegisterInstance<ILabyrinthControl>(new MouseLabyrinthControl());
            var heroPrefab = EngineHost.BuildPrefab("Hero", go =>
            {
                go.AddComponent<RectTransform>();
                go.AddComponent<Animator>();
                Set(go.AddComponent<HeroMovement>(), "_bubble", Child<RectTransform>(go, "Bubble").gameObject);
            });
            var root = new GameObject("Labyrinth", typeof(RectTransform));
            root.SetActive(false);
            var labyrinth = root.AddComponent<Labyrinth>();
            _builder.RegisterInstance(labyrinth);
            var field = Child<RectTransform>(root, "Field");
            field.sizeDelta = new Vector2(300, 300);
            var draw = Child<LabyrinthDraw>(root, "Draw");
            Set(draw, "_labyrinthRect", field);
            Set(draw, "_hero", heroPrefab.GetComponent<HeroMovement>());
            Set(labyrinth, "currentGame", MiniGame.Labyrinth_Leo);
            Set(labyrinth, "_labyrinthRect", field);
            Set(labyrinth, "_labyrinthDraw", draw);
            Set(labyrinth, "_backGround", Child<Image>(root, "Back"));
            Set(labyrinth, "_fader", Child<Image>(root, "Fader"));
            Set(labyrinth, "_details", new[] { "Hero", "Road", "Wall" }.Select(n => EngineHost.BuildPrefab(n, go => go.AddComponent<RectTransform>())).ToArray());
            Set(labyrinth, "_scorePanel", ScorePanel(root));
            var pad = Child<Image>(root, "Pad").gameObject;
            var back = Child<DRARITEC.DormeNo.UI.MiniGameInterface>(root, "Interface");
            Watch(labyrinth);
            root.SetActive(true);
            EngineHost.RunSeconds(1);

            // The maze of level 1: right along the top row, down the right column, left to the exit.
            Steer(pad, Vector2.right, 1.2f);
            Steer(pad, Vector2.down, 1.2f);
            Steer(pad, Vector2.left, 1.2f);
            EngineHost.RunSeconds(2);
            Assert.Equal("1", Get<Text>(Get<ScorePanel>(labyrinth, "_scorePanel"), "_scoreText").text);

            back.ButtonBackClicked();
            EngineHost.RunSeconds(1);

            Assert.Equal(1, _done);
            Assert.Equal(1, SavedScore(MiniGame.Labyrinth_Leo));
        }
    }
}
