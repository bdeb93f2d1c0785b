using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DRARITEC.Banner;
using DRARITEC.DormeNo;
using DRARITEC.DormeNo.InAppPurchase;
using DRARITEC.DormeNo.Minigames;
using DRARITEC.DormeNo.Minigames.FallingObjects;
using DRARITEC.DormeNo.Minigames.FindPath;
using DRARITEC.DormeNo.Minigames.Snakes;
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
            var config = Resources.Load<BaseMinigameConfig>("Settings/BaseMinigameConfig");
            // No chest is earned in these runs.
            config.MinigameList.SelectMany(m => m.ScoreList).ToList().ForEach(chest => chest.Score += 1000);
            _builder.RegisterInstance(config);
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

        /// <summary>The sound groups whose end a game waits for.</summary>
        private static void Sounds(params string[] groups)
        {
            var audio = new GameObject("MasterAudio").AddComponent<DarkTonic.MasterAudio.MasterAudio>();
            foreach (var group in groups)
            {
                Child<DarkTonic.MasterAudio.MasterAudioGroup>(audio.gameObject, group);
            }
        }

        private void Watch(MinigameBase minigame)
        {
            minigame.MinigameDone += m => _done++;
        }

        private void PlayUntilDone(int seconds)
        {
            for (int i = 0; i < seconds && _done == 0; i++)
            {
                EngineHost.RunSeconds(1);
            }
            Assert.Equal(1, _done);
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

        private static T Fader<T>(GameObject parent, string name) where T : Component
        {
            var fader = Child<CanvasGroup>(parent, name).gameObject.AddComponent<T>();
            Set(fader, "_mask", Child<RectTransform>(fader.gameObject, "Mask").gameObject);
            return fader;
        }

        /// <summary>The board, timer and score fields every cellular game has.</summary>
        private static void CellularFields(CellularGame game, GameObject root, Component cellPrefab)
        {
            Set(game, "_gameField", Child<GridLayoutGroup>(root, "Field"));
            Set(game, "_gameParent", Child<RectTransform>(root, "Cells").transform);
            Set(game, "_canvas", root.transform);
            Set(game, "_cellPrefab", cellPrefab);
            Set(game, "_timer", Child<Text>(root, "Timer"));
            var slider = Child<Slider>(root, "Time");
            slider.fillRect = Child<Image>(slider.gameObject, "Fill").GetComponent<RectTransform>();
            Set(game, "_timeSlider", slider);
            Set(game, "_points", Child<Text>(Child<RectTransform>(root, "PointsPanel").gameObject, "Points"));
        }

        /// <summary>The engine's part of an animator: enters the state, then leaves it on the next frame.</summary>
        private static void PlayState(Animator animator, string state)
        {
            animator.Play(state);
            EngineHost.RunFrames(2);
            animator.Play("Base Layer.Idle");
            EngineHost.RunFrames(2);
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
        private static GameObject Obstacle(string name, float height) => EngineHost.BuildPrefab(name, go =>
        {
            var box = go.AddComponent<BoxCollider>();
            box.size = new Vector3(2, height, 2);
            box.center = new Vector3(0, height / 2, 0);
        });

        [Fact]
        public void Runner_CollectsCoinsUntilItHitsAnObstacle()
        {
            Services(MiniGame.Runner_Tig);
            _builder.RegisterInstance<Camera>(null);
            var segmentPrefab = EngineHost.BuildPrefab("Segment", go =>
            {
                var segment = go.AddComponent<DRARITEC.DormeNo.Minigames.TRC.Segment>();
                segment.decorController = new GameObject("Decor").AddComponent<DecorController>();
                segment.decorController.transform.SetParent(go.transform);
                segment.obstacles = new GameObject("Obstacles");
                segment.obstacles.transform.SetParent(go.transform);
                segment.coins = new GameObject("Coins");
                segment.coins.transform.SetParent(go.transform);
            });
            var coinPrefab = EngineHost.BuildPrefab("Coin", go =>
            {
                var coin = go.AddComponent<DRARITEC.DormeNo.Minigames.Runner.Coin>();
                Set(coin, "_colider", go.AddComponent<SphereCollider>());
                var graphics = new GameObject("Graphics");
                graphics.transform.SetParent(go.transform);
                Set(coin, "_graphics", graphics);
            });
            var curve = ScriptableObject.CreateInstance<StorableAnimationCurve>();
            curve.Curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));

            var root = new GameObject("Runner");
            root.SetActive(false);
            var runner = root.AddComponent<DRARITEC.DormeNo.Minigames.Runner.RunnerController>();
            var difficulty = root.AddComponent<DifficultyRunner>();
            var parser = Child<DRARITEC.DormeNo.Minigames.Runner.ParserRunner>(root, "Track");
            Set(parser, "_countLoadSegment", 3);
            Set(parser, "_runnerController", runner);
            Set(parser, "_difficultyRunner", difficulty);
            Set(parser, "_segmentPrefab", segmentPrefab);
            Set(parser, "_coinPrefab", coinPrefab);
            Set(parser, "_obstaclesGO", new List<GameObject> { Obstacle("Block", 3), Obstacle("Barrier", 1.2f) });
            Set(parser, "_segmentsGO", new List<GameObject> { EngineHost.BuildPrefab("DecorCave1", go => { }) });
            Set(parser, "_moneyCurve", curve);

            var moved = new GameObject("Moved");
            moved.transform.SetParent(root.transform);
            var mover = moved.AddComponent<DRARITEC.DormeNo.Minigames.Runner.ControllerMovedObjects>();
            Set(mover, "_rb", moved.AddComponent<Rigidbody>());
            Set(mover, "_difficultyRunner", difficulty);
            var player = Runner(moved, "Player", runner);
            var capsule = player.gameObject.AddComponent<CapsuleCollider>();
            capsule.isTrigger = true;
            capsule.center = new Vector3(0, 1, 0);
            var collision = player.gameObject.AddComponent<CollisionChar>();
            var ai = Runner(moved, "Opponent", runner).gameObject.AddComponent<DRARITEC.DormeNo.Minigames.Runner.AIRunner>();
            Set(ai, "_playerAgent", ai.GetComponent<DRARITEC.DormeNo.Minigames.Runner.RunnerPlayerAgent>());
            var input = Child<DRARITEC.UserInput.TouchGameInput>(root, "Input");

            Set(runner, "currentGame", MiniGame.Runner_Tig);
            Set(runner, "_parserRunner", parser);
            Set(runner, "_movedObjects", mover);
            Set(runner, "_difficultyRunner", difficulty);
            Set(runner, "_playerAgent", player);
            Set(runner, "_collisionChar", collision);
            Set(runner, "_aiRunner", ai);
            Set(runner, "_input", input);
            Set(runner, "_scorePanel", ScorePanel(root));
            Watch(runner);
            root.SetActive(true);
            // The start segment: three coins along the middle lane.
            EngineHost.RunSeconds(4.5f);
            var scoreText = Get<Text>(Get<ScorePanel>(runner, "_scorePanel"), "_scoreText");
            Assert.Equal("3", scoreText.text);

            // A swipe to the left takes the runner to lane 0, at +Z.
            EngineHost.Drag(input.gameObject, new Vector2(600, 500), new Vector2(400, 500), 3);
            EngineHost.RunSeconds(0.5f);
            Assert.Equal(runner.SizeCell.y, player.transform.position.z, 3);

            PlayUntilDone(120);
            Assert.Equal(int.Parse(scoreText.text), SavedScore(MiniGame.Runner_Tig));
        }

        private static DRARITEC.DormeNo.Minigames.Runner.RunnerPlayerAgent Runner(GameObject parent, string name, DRARITEC.DormeNo.Minigames.Runner.RunnerController controller)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            var agent = go.AddComponent<DRARITEC.DormeNo.Minigames.Runner.RunnerPlayerAgent>();
            Set(agent, "_runnerController", controller);
            Set(agent, "_animator", go.AddComponent<Animator>());
            return agent;
        }
        [Fact]
        public void FindPath_TurningTheTileLetsTheSquirrelRunUntilTimeRunsOut()
        {
            Services(MiniGame.FindPath);
            Sounds("FindpathFail");
            var cellPrefab = EngineHost.BuildPrefab("Cell", go =>
            {
                go.AddComponent<RectTransform>();
                go.AddComponent<Button>();
                go.AddComponent<Animator>();
                go.AddComponent<DRARITEC.Animation.BaseAnimationController>();
                var cell = go.AddComponent<FindPathCell>();
                foreach (var part in new[] { "_cellBody", "_typeCorner", "_typeLine", "_entry", "_exit", "_exitOffset",
                             "_blockerCorner", "_blockerLine", "_blockerExit", "_blockerEntry", "_indicator" })
                {
                    Set(cell, part, Child<RectTransform>(go, part).gameObject);
                }
            });
            var playerPrefab = EngineHost.BuildPrefab("Squirrel", go =>
            {
                go.AddComponent<RectTransform>();
                var player = go.AddComponent<FindPathPlayer>();
                Set(player, "_rotateAnimator", go.AddComponent<Animator>());
                Set(player, "_charAnimator", Child<Animator>(go, "Body"));
            });
            var nut = EngineHost.BuildPrefab("nut", go =>
            {
                go.AddComponent<RectTransform>();
                go.AddComponent<Animator>();
                go.AddComponent<DRARITEC.Animation.BaseAnimationController>();
            });

            var root = new GameObject("FindPath", typeof(RectTransform));
            root.SetActive(false);
            var game = root.AddComponent<FindPathGame>();
            root.AddComponent<FindPathTutorial>();
            CellularFields(game, root, cellPrefab.GetComponent<FindPathCell>());
            Set(game, "currentGame", MiniGame.FindPath);
            Set(game, "_playerPrefab", playerPrefab);
            Set(game, "_food", new[] { nut });
            Set(game, "_envObjects", new[] { nut, nut });
            Set(game, "_timeToRun", 0.3f);
            Set(game, "_faderAnimation", Fader<FindPathFaderAnimation>(root, "Fader"));
            Set(game, "_pauseAnimation", Fader<FindPathFaderAnimation>(root, "PauseFader"));
            Set(game, "_arrowPosition", root.transform);
            Watch(game);
            root.SetActive(true);
            EngineHost.RunSeconds(4);

            // Pack 1: entry, a vertical line, exit along the top row; one turn of the line joins them.
            var line = game.CellsOnGamefield.First(c => c.CellData.Number == 2);
            EngineHost.Tap(line.gameObject);
            EngineHost.RunSeconds(2);
            Assert.Equal("1", game.Points.text);
            PlayState(game.GetComponentsInChildren<Animator>().Last(a => a.name.StartsWith("nut")), "Base Layer.PrizeFindPath");
            EngineHost.RunSeconds(4);

            // Pack 2 is left unsolved until its time runs out; the path tiles then snow over.
            Assert.Equal(FindPathElementType.line, game.CellsOnGamefield.First(c => c.CellData.Number == 4).CellData.ElementType);
            EngineHost.RunSeconds(62);
            foreach (var cell in game.CellsOnGamefield.Where(c => c.CellData.ElementType == FindPathElementType.line
                         || c.CellData.ElementType == FindPathElementType.corner))
            {
                PlayState(cell.GetComponent<Animator>(), "Base Layer.LoseGame");
            }
            EngineHost.RunSeconds(2);

            Assert.Equal(1, _done);
            Assert.Equal(1, SavedScore(MiniGame.FindPath));
        }
        private static BaseFallingObject Flake<T>(string name, bool good) where T : BaseFallingObject
        {
            return EngineHost.BuildPrefab(name, go =>
            {
                go.AddComponent<RectTransform>();
                go.AddComponent<Animator>().behaviours.Add(ScriptableObject.CreateInstance<UniRx.Triggers.ObservableStateMachineTrigger>());
                var flake = go.AddComponent<T>();
                flake.IsGood = good;
                var part = Child<BoxCollider2D>(go, "Body");
                part.isTrigger = true;
                Set(flake, "_movingPart", part.gameObject);
            }).GetComponent<BaseFallingObject>();
        }

        /// <summary>
        /// A falling objects game: spawn points at x -5 and 5, the player under the left one, its
        /// box big enough to catch whatever spawns, and the input over the screen.
        /// </summary>
        private T FallingObjects<T, TPlayer>(MiniGame game, bool tutorial, params BaseFallingObject[] objects)
            where T : BaseFallingObjectMinigame where TPlayer : BasePlayerObject
        {
            Services(game);
            var root = new GameObject(game.ToString(), typeof(RectTransform));
            root.SetActive(false);
            if (tutorial)
            {
                // Woken before the game, which turns the input off when the tutorial starts.
                root.AddComponent<FallingObjectsTutorial>();
            }
            var camera = new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            camera.orthographic = true;
            var minigame = root.AddComponent<T>();
            Set(minigame, "currentGame", game);
            minigame.Config = new BaseFallingObjectMinigame.FallingObjectsConfig
            {
                Levels = new List<BaseFallingObjectMinigame.DifficultyLevel>
                {
                    new BaseFallingObjectMinigame.DifficultyLevel { NumberOfGoodObjects = 2, NumberOfBadObjects = 1, ObjectTimeToReachGround = 2, SpawnInterval = 2, NumberOfRepeats = 1 }
                },
                CharacterNormalSpeed = 0.005f,
                CharacterHalfSpeed = 0.0025f,
                TimeToRestoreHp = 30
            };
            Set(minigame, "FallingObjects", objects);
            Set(minigame, "ScoreText", Child<Text>(root, "Score"));
            foreach (var x in new[] { -5f, 5f })
            {
                var point = new GameObject("SpawnPoint").AddComponent<SpawnPoint>();
                point.transform.SetParent(root.transform);
                point.transform.position = new Vector3(x, 3, 0);
            }
            var player = new GameObject("Player", typeof(RectTransform));
            player.transform.SetParent(root.transform);
            player.transform.position = new Vector3(-5, 0, 0);
            player.AddComponent<Rigidbody2D>();
            player.AddComponent<BoxCollider2D>().size = new Vector2(20, 20);
            var playerObject = player.AddComponent<TPlayer>();
            Set(playerObject, "_animator", player.AddComponent<Animator>());
            if (playerObject is DRARITEC.DormeNo.Minigames.Snowfall.SnowfallPlayerObject)
            {
                Set(playerObject, "_headAnimator", Child<Animator>(player, "Head"));
            }
            Child<UserInput>(root, "Input");
            Watch(minigame);
            return minigame;
        }

        /// <summary>Holds the pointer over the right edge of the screen, the way a player walks right.</summary>
        private static void WalkRight(BaseFallingObjectMinigame minigame)
        {
            var input = minigame.GetComponentInChildren<UserInput>().gameObject;
            EngineHost.Drag(input, new Vector2(1850, 540), new Vector2(1900, 540), 90);
        }

        [Fact]
        public void Snowfall_CatchesGoodFlakesUntilBadOnesBuryThePlayer()
        {
            var snowfall = FallingObjects<DRARITEC.DormeNo.Minigames.Snowfall.SnowfallMinigame, DRARITEC.DormeNo.Minigames.Snowfall.SnowfallPlayerObject>(
                MiniGame.Snowfall, false, Flake<SnowfallFallingObject>("Flake", true), Flake<SnowfallFallingObject>("Ice", false));
            snowfall.gameObject.SetActive(true);
            EngineHost.RunSeconds(0.5f);
            WalkRight(snowfall);
            Assert.Equal(5f, snowfall.GetComponentInChildren<BasePlayerObject>().transform.position.x, 3);

            PlayUntilDone(60);
            Assert.True(snowfall.Score > 0);
            Assert.Equal(snowfall.Score, SavedScore(MiniGame.Snowfall));
        }

        [Fact]
        public void Rafting_CatchesGoodObjectsAndAFatalHitStopsTheBanks()
        {
            var rafting = FallingObjects<DRARITEC.DormeNo.Minigames.Rafting.RaftingMinigame, DRARITEC.DormeNo.Minigames.Rafting.RaftingPlayerObject>(
                MiniGame.Rafting, false, Flake<DRARITEC.DormeNo.Minigames.Rafting.RaftingFallingObject>("Star", true), Flake<DRARITEC.DormeNo.Minigames.Rafting.RaftingFallingObject>("Rock", false));
            var bank = EngineHost.BuildPrefab("Bank", go =>
            {
                go.AddComponent<ScrollDownObject>();
                Child<SpriteRenderer>(go, "Sprite");
            });
            var banks = new[] { "_leftSideParent", "_rightSideParent" }.Select(field =>
            {
                var parent = Child<RectTransform>(rafting.gameObject, field).gameObject;
                Set(rafting, field, parent);
                UnityEngine.Object.Instantiate(bank, parent.transform);
                return parent;
            }).ToList();
            Set(rafting, "_leftSideObjects", new[] { bank });
            Set(rafting, "_rightSideObjects", new[] { bank });
            rafting.gameObject.SetActive(true);

            PlayUntilDone(60);
            var scenery = banks.SelectMany(b => b.GetComponentsInChildren<ScrollDownObject>()).ToList();
            Assert.NotEmpty(scenery);
            Assert.All(scenery, b => Assert.False(Get<bool>(b, "_isScrolling")));
            Assert.True(rafting.Score > 0);
            Assert.Equal(rafting.Score, SavedScore(MiniGame.Rafting));
        }
        /// <summary>The grid layout's part: places the cells by row and column, one world unit apart.</summary>
        private class GridLayout : MonoBehaviour
        {
            private void LateUpdate()
            {
                foreach (var cell in GetComponentsInChildren<CellularGameCell>())
                {
                    cell.transform.position = new Vector3(cell.Xpos, -cell.Ypos, 0);
                }
            }
        }

        private static DRARITEC.DormeNo.Minigames.Rafting.SnakesSegView Segment(GameObject parent, string name)
        {
            var segment = Child<DRARITEC.DormeNo.Minigames.Rafting.SnakesSegView>(parent, name);
            Set(segment, "_bodyPart", Child<Image>(segment.gameObject, "Body"));
            Set(segment, "_backPart", Child<Image>(segment.gameObject, "Back"));
            return segment;
        }

        /// <summary>Drags the snake's head from one cell to another along a row or a column.</summary>
        private static void DragSnake(SnakesMinigame game, SnakeColor color, int fromCell, int toCell)
        {
            var camera = Camera.main;
            Vector2 Screen(int number) => camera.WorldToScreenPoint(game.CellsOnGamefield.First(c => c.CellData.Number == number).transform.position);
            var head = game.Snakes.First(snake => snake.SnakeColor == color).SnakeGhost.gameObject;
            EngineHost.Drag(head, Screen(fromCell), Screen(toCell), 30);
            EngineHost.RunFrames(1);
        }

        [Fact]
        public void Snakes_LevelWonWhenEverySnakeReachesItsFruitAndLostWhenTimeRunsOut()
        {
            Services(MiniGame.Snakes);
            Sounds("SnakesWin", "SnakesFail1");
            new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>().orthographic = true;
            var cellPrefab = EngineHost.BuildPrefab("Cell", go =>
            {
                go.AddComponent<RectTransform>();
                go.AddComponent<Button>();
                var view = go.AddComponent<DRARITEC.DormeNo.Minigames.Snakes.View.SnakesCellView>();
                foreach (var part in new[] { "_rightPart", "_leftPart", "_bottomPart", "_topPart" })
                {
                    var partView = Child<SnakesPartView>(go, part);
                    Set(partView, "_normalSeg", Segment(partView.gameObject, "Normal"));
                    Set(partView, "_customSeg", Segment(partView.gameObject, "Custom"));
                    Set(view, part, partView.gameObject);
                }
                foreach (var part in new[] { "_rotationPart", "_obstaclePart", "_bridgePart", "_bridgePartTop" })
                {
                    Set(view, part, Child<RectTransform>(go, part).gameObject);
                }
                Set(view, "_enterPart", Segment(go, "Start").gameObject);
                Set(view, "_exitPart", Segment(go, "Fruit").gameObject);
                foreach (var corner in new[] { "_firstQSprite", "_secondQSprite", "_thirdQSprite", "_fourthQSprite" })
                {
                    Set(view, corner, Segment(go, corner));
                }
                Set(view, "_borders", new[] { Child<RectTransform>(go, "Border").gameObject });
                Set(view, "_obstacles", new[] { Child<RectTransform>(go, "Stone").gameObject });
                go.AddComponent<SnakesCellController>();
            });
            var ghostPrefab = EngineHost.BuildPrefab("Ghost", go =>
            {
                go.AddComponent<RectTransform>();
                go.AddComponent<DRARITEC.DormeNo.Minigames.Snakes.Control.SnakeHeadInput>();
                go.AddComponent<SnakeGhostController>();
            });
            var headPrefab = EngineHost.BuildPrefab("Head", go =>
            {
                go.AddComponent<RectTransform>();
                var view = go.AddComponent<DRARITEC.DormeNo.Minigames.Snakes.View.SnakeHeadView>();
                Set(view, "_headArt", Child<RectTransform>(go, "Art").gameObject);
                Set(view, "_colorizedPart", Child<Image>(go, "Color"));
                Set(go.AddComponent<SnakeHeadController>(), "_headAnimator", go.AddComponent<Animator>());
            });

            var root = new GameObject("Snakes", typeof(RectTransform));
            root.SetActive(false);
            var game = root.AddComponent<SnakesMinigame>();
            root.AddComponent<SnakesTutorial>();
            CellularFields(game, root, cellPrefab.GetComponent<SnakesCellController>());
            Set(game, "_gameParent", game.GameField.transform);
            game.GameField.gameObject.AddComponent<GridLayout>();
            Set(game, "currentGame", MiniGame.Snakes);
            Set(game, "_ghostPrefab", ghostPrefab.GetComponent<SnakeGhostController>());
            Set(game, "_headPrefab", headPrefab.GetComponent<SnakeHeadController>());
            Set(game, "_faderAnimation", Fader<FindPathFaderAnimation>(root, "Fader"));
            Watch(game);
            root.SetActive(true);
            EngineHost.RunSeconds(4);

            // Pack 5: red along the top row, blue along the bottom row of a 4x4 board.
            DragSnake(game, SnakeColor.Red, 1, 4);
            DragSnake(game, SnakeColor.Blue, 13, 16);
            EngineHost.RunSeconds(5);
            Assert.Equal("1", game.Points.text);

            // Pack 6: red goes down the left column, green is left where it starts.
            DragSnake(game, SnakeColor.Red, 1, 13);
            Assert.True(game.Snakes.First(snake => snake.SnakeColor == SnakeColor.Red).SnakeOnFinish);
            PlayUntilDone(70);
            Assert.Equal(1, SavedScore(MiniGame.Snakes));
        }
        private static TutorialObject TutorialButton(GameObject parent, string name)
        {
            var button = Child<TutorialObject>(parent, name);
            Set(button, "_highlight", Child<RectTransform>(button.gameObject, "Highlight").gameObject);
            return button;
        }

        /// <summary>Waits for the highlighted tutorial button.</summary>
        private static GameObject Highlighted(params TutorialObject[] buttons)
        {
            for (int i = 0; i < 300 && !buttons.Any(b => b.IsActive); i++)
            {
                EngineHost.RunFrames(1);
            }
            return buttons.First(b => b.IsActive).gameObject;
        }

        [Fact]
        public void Snowfall_TutorialFreezesPlayUntilEachHighlightedButtonIsPressed()
        {
            var snowfall = FallingObjects<DRARITEC.DormeNo.Minigames.Snowfall.SnowfallMinigame, DRARITEC.DormeNo.Minigames.Snowfall.SnowfallPlayerObject>(
                MiniGame.Snowfall, true, Flake<SnowfallFallingObject>("Flake", true), Flake<SnowfallFallingObject>("Ice", false));
            PlayerPrefs.DeleteKey("SnowfallTutorialCompleted");
            Sounds("Tutorial1", "Tutorial2");
            // Nothing is caught: the flakes stay where they spawn, above the player.
            snowfall.GetComponentInChildren<BoxCollider2D>(true).size = Vector2.one;
            var root = snowfall.gameObject;
            var tutorial = root.GetComponent<FallingObjectsTutorial>();
            var pointer = Child<RectTransform>(root, "Pointer").gameObject;
            var left = TutorialButton(root, "Left");
            var right = TutorialButton(root, "Right");
            Set(tutorial, "_tutorialSounds", new[] { "Tutorial1", "Tutorial2" });
            Set(tutorial, "_tutorialTarget", pointer);
            Set(tutorial, "_tutorialButtonLeft", left);
            Set(tutorial, "_tutorialButtonRight", right);
            root.SetActive(true);

            // Step 1 points at the first flake and waits, time frozen, for the button toward it.
            EngineHost.RunSeconds(2);
            var button = Highlighted(left, right);
            Assert.Equal(0f, Time.timeScale);
            Assert.True(pointer.activeSelf);
            EngineHost.Tap(button);
            Assert.Equal(1f, Time.timeScale);
            Assert.False(pointer.activeSelf);
            Assert.False(left.gameObject.activeSelf);

            // Step 2 comes after the first level-up and points at a bad flake.
            button = Highlighted(left, right);
            Assert.Equal(0f, Time.timeScale);
            Assert.True(pointer.activeSelf);
            EngineHost.Tap(button);
            Assert.Equal(1f, Time.timeScale);
            Assert.False(pointer.activeSelf);
            Assert.True(PlayerPrefs.HasKey("SnowfallTutorialCompleted"));
        }
    }
}
