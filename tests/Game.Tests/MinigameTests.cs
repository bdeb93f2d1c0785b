using System.Collections.Generic;
using System.Linq;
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
using UnityEngine.SceneManagement;
using Xunit;
using static Host.Make;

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
            EngineHost.RegisterAssetBundle("ui.unity3d", Host.MinigameWindows.Result());
            typeof(BaseUiController).GetProperty("BundleUi").SetValue(ui, AssetBundle.LoadFromFile("ui.unity3d"));
            PlayerPrefs.SetInt(game + "TutorialComplete", 1);
            PlayerPrefs.SetInt(game + "TutorialCompleted", 1);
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

        private static T Get<T>(object target, string field) => (T)Host.Make.Get(target, field);

        /// <summary>A new player opens the game from the glade's debug minigame window.</summary>
        private static T Open<T>(MiniGame game) where T : MinigameBase
        {
            Engine.Start();
            Host.Program.Boot();
            EngineHost.RunSeconds(21);
            return Enter<T>(game);
        }

        private static T Enter<T>(MiniGame game) where T : MinigameBase
        {
            Host.Program.Run("tap MinigamesButton");
            EngineHost.RunSeconds(2);
            Host.Program.Run("tap DebugMiniGameWin/" + game);
            EngineHost.RunSeconds(8);
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        /// <summary>Closes the result screen that shows the score; the score the glade's model saved.</summary>
        private static int Closed(MiniGame game, int score)
        {
            Assert.Contains("scoreLabel: " + score, Host.Program.Show());
            Host.Program.Run("tap MinigameResultScreen_end/Close");
            EngineHost.RunSeconds(5);
            var model = UnityEngine.Object.FindObjectOfType<DRARITEC.DormeNo.UI.UIController>().GameModel;
            return model.GameState.Games.First(g => g.MiniGameType == game).Score;
        }

        /// <summary>A minigame built by the host, watched for its end.</summary>
        private T Build<T>(MiniGame game) where T : MinigameBase
        {
            var minigame = Host.Minigames.Build(game).GetComponent<T>();
            minigame.MinigameDone += m => _done++;
            return minigame;
        }

        [Fact]
        public void PlayerEntersTheLabyrinthFromTheGladeAndComesBackWithTheScoreSaved()
        {
            Engine.Start();
            Host.Program.Boot();
            EngineHost.RunSeconds(21);
            Host.Program.Run("tap MinigameGlade");
            EngineHost.RunSeconds(5);
            Assert.Equal("Labyrinth_Leo", SceneManager.GetActiveScene().name);

            // Level 1 (its tutorial): right along the top row, down the right column, left to the exit.
            foreach (var drag in new[] { "150 0", "150 0", "0 -150", "0 -150", "-150 0", "-150 0" })
            {
                Host.Program.Run("drag Pad " + drag);
                EngineHost.RunSeconds(0.5f);
            }
            EngineHost.RunSeconds(3);
            Assert.Contains("ScorePanel/Score: 1", Host.Program.Show());
            Host.Program.Run("back");
            Assert.Contains("MinigameResultScreen_end(Clone)/Close", Host.Program.Show());
            Host.Program.Run("tap MinigameResultScreen_end/Close");
            EngineHost.RunSeconds(5);

            Assert.Equal("LOC_Glade", SceneManager.GetActiveScene().name);
            var model = UnityEngine.Object.FindObjectOfType<DRARITEC.DormeNo.UI.UIController>().GameModel;
            Assert.Equal(1, model.GameState.Games.First(g => g.MiniGameType == MiniGame.Labyrinth_Leo).Score);
        }

        [Fact]
        public void Memory_TheTutorialGuidesTheFirstGameOnlyThenAWrongPairTurnsBackAndCostsAStep()
        {
            var memory = Open<MemoryController>(MiniGame.Memory_Leo);
            Assert.True(memory.GetComponent<MemoryTutorial>().Active());
            Host.Program.Run("back");
            EngineHost.RunSeconds(12);
            Assert.Equal("LOC_Glade", SceneManager.GetActiveScene().name);
            Assert.Equal(1, PlayerPrefs.GetInt("Memory_LeoTutorialComplete"));
            Assert.False(PlayerPrefs.HasKey("Memory_YaraTutorialComplete"));

            var log = Engine.CaptureLog();
            memory = Enter<MemoryController>(MiniGame.Memory_Leo);
            Assert.DoesNotContain(log, line => line.Contains("SND_MEMORY_TUTOR"));
            var cards = memory.MemoryCards;
            int Other(MemoryCard card, bool same) => cards.FindIndex(c => c != card && c.IsActive && (c.Id == card.Id) == same) + 1;

            // The board's grid lays the cards out; Card#N is the N-th card dealt.
            Assert.Equal(6, cards.Select(c => c.transform.position).Distinct().Count());
            // The first card and its partner, then a wrong pair.
            Host.Program.Run("tap Card#1");
            Host.Program.Run("tap Card#" + Other(cards[0], true));
            EngineHost.RunSeconds(1);
            var first = cards.First(c => c.IsActive);
            Host.Program.Run("tap Card#" + (cards.IndexOf(first) + 1));
            Host.Program.Run("tap Card#" + Other(first, false));
            Assert.Contains("Card(Clone)#" + (cards.IndexOf(first) + 1) + " Face", Host.Program.Show());
            EngineHost.RunSeconds(1);
            Assert.DoesNotContain(" Face", Host.Program.Show());
            Assert.Contains("Steps: 2/10", Host.Program.Show());
            Assert.Contains("Score: 1", Host.Program.Show());
        }

        [Fact]
        public void TheResultFreezesTheGameAwardsEachGoalOnceAndClosesByItselfAfterItsAnimation()
        {
            Engine.Start();
            Host.Program.Boot();
            EngineHost.RunSeconds(21);
            var album = Engine.Resolve<DRARITEC.Album.AlbumState>();
            // Runner_Tig's goals are 10, 25 and 50: 75 points reach all three, then the step stays on the last.
            foreach (var (score, packs) in new[] { (75, 3), (11, 3) })
            {
                Host.Program.Run("tap MinigamesButton");
                EngineHost.RunSeconds(1);
                Host.Program.Run("tap DebugMiniGameWin/Runner_Tig");
                EngineHost.RunSeconds(6);
                var runner = Object.FindObjectOfType<DRARITEC.DormeNo.Minigames.Runner.RunnerController>();
                Set(runner, "CurrentScore", score);
                Host.Program.Run("back");
                EngineHost.RunSeconds(1.5f);
                Assert.Equal(0f, Time.timeScale);
                // Quitting with the result open finishes nothing again.
                runner.OnApplicationQuit();
                EngineHost.RunSeconds(12);

                Assert.Equal("LOC_Glade", SceneManager.GetActiveScene().name);
                Assert.Equal(1f, Time.timeScale);
                Assert.Equal(packs, album.UnopenedChestsCount);
                var saved = Engine.Resolve<GameModel>().GameState.Games.First(g => g.MiniGameType == MiniGame.Runner_Tig);
                Assert.Equal((75, 2), (saved.Score, saved.ChestStep));
            }
        }

        [Fact]
        public void Memory_PairsScoreUntilTheStepsRunOut()
        {
            Services(MiniGame.Memory_Leo);
            var log = Engine.CaptureLog();
            Engine.Sounds("CardUpend");
            _builder.RegisterInstance(Resources.Load<MemoryConfig>("MemoryConfig"));
            var memory = Build<MemoryController>(MiniGame.Memory_Leo);
            memory.gameObject.SetActive(true);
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
            // The card's saved settings: a flip plays its sound, each pair pops the stars from the
            // pool and returns them, so two instances serve all three pairs.
            Assert.Contains("[MasterAudio stand-in] plays CardUpend", log);
            Assert.Equal(log.Count(l => l == "Play Stars"), log.Count(l => l == "Stop Stars"));
            Assert.Equal(2, GameObject.Find("PoolHeap").transform.childCount);

            // Level 2: seven wrong pairs, the four pairs, then the special card on the last step
            // ends the level once, so level 3 is dealt once.
            var board = memory.MemoryCards.Where(c => !c.IsSpecialCard).OrderBy(c => c.Id).ToList();
            void Tap(MemoryCard card) => Host.Program.Run("tap Card#" + (memory.MemoryCards.IndexOf(card) + 1));
            for (int i = 0; i < 11; i++)
            {
                var k = i < 7 ? 1 : 2 * (i - 7);
                Tap(board[k]);
                Tap(board[k + 1]);
                EngineHost.RunSeconds(1);
            }
            Tap(memory.MemoryCards.First(c => c.IsSpecialCard));
            EngineHost.RunSeconds(3);
            Assert.Single(log, l => l == "Current lvl: 3");

            // Level 3: wrong pairs only, until its fourteen steps are spent.
            for (int i = 0; i < 14 && _done == 0; i++)
            {
                var cards = memory.MemoryCards.Where(c => c.IsActive && !c.IsSpecialCard).ToList();
                cards.First().OnMouseDown();
                cards.First(c => c.Id != cards.First().Id).OnMouseDown();
                EngineHost.RunSeconds(1);
            }
            EngineHost.RunSeconds(1);

            Assert.Equal(1, _done);
            Assert.Equal(7, SavedScore(MiniGame.Memory_Leo));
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
            var labyrinth = Build<Labyrinth>(MiniGame.Labyrinth_Leo);
            _builder.RegisterInstance(labyrinth);
            var pad = labyrinth.transform.Find("Pad").gameObject;
            var back = Child<DRARITEC.DormeNo.UI.MiniGameInterface>(labyrinth.gameObject, "Interface");
            labyrinth.gameObject.SetActive(true);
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

        [Fact]
        public void Runner_CollectsCoinsUntilItHitsAnObstacle()
        {
            Services(MiniGame.Runner_Tig);
            var runner = Build<DRARITEC.DormeNo.Minigames.Runner.RunnerController>(MiniGame.Runner_Tig);
            _builder.RegisterInstance(Camera.main);
            var input = Get<DRARITEC.UserInput.TouchGameInput>(runner, "_input");
            var player = Get<DRARITEC.DormeNo.Minigames.Runner.RunnerPlayerAgent>(runner, "_playerAgent");
            runner.gameObject.SetActive(true);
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

        [Fact]
        public void FindPath_AWonLevelLoadsTheNextAndRunningOutOfTimeEndsTheGame()
        {
            var game = Open<FindPathGame>(MiniGame.FindPath);

            // Pack 1: entry, a vertical line, exit along the top row; one turn of the line joins them.
            Host.Program.Run("tap Cell#2");
            EngineHost.RunSeconds(10);
            Assert.Equal("1", game.Points.text);
            Assert.Equal(FindPathElementType.line, game.CellsOnGamefield.First(c => c.CellData.Number == 4).CellData.ElementType);

            // Pack 2 is left unsolved until its time runs out; the path tiles then snow over.
            Assert.True(Engine.RunUntil(() => Host.Program.Show().Contains("scoreLabel: 1"), 70 * 30));
            Assert.Equal(1, Closed(MiniGame.FindPath, 1));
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
            Services(MiniGame.Snowfall);
            var snowfall = Build<BaseFallingObjectMinigame>(MiniGame.Snowfall);
            snowfall.gameObject.SetActive(true);
            EngineHost.RunSeconds(0.5f);
            WalkRight(snowfall);
            Assert.Equal(snowfall.GetComponentsInChildren<SpawnPoint>().Last().transform.position.x, snowfall.GetComponentInChildren<BasePlayerObject>().transform.position.x, 3);

            PlayUntilDone(60);
            Assert.True(snowfall.Score > 0);
            Assert.Equal(snowfall.Score, SavedScore(MiniGame.Snowfall));
        }

        [Fact]
        public void Rafting_CatchesGoodObjectsAndAFatalHitStopsTheBanks()
        {
            Services(MiniGame.Rafting);
            var rafting = Build<BaseFallingObjectMinigame>(MiniGame.Rafting);
            rafting.gameObject.SetActive(true);

            PlayUntilDone(60);
            var scenery = new[] { "_leftSideParent", "_rightSideParent" }.SelectMany(b => Get<GameObject>(rafting, b).GetComponentsInChildren<ScrollDownObject>()).ToList();
            Assert.NotEmpty(scenery);
            Assert.All(scenery, b => Assert.False(Get<bool>(b, "_isScrolling")));
            Assert.True(rafting.Score > 0);
            Assert.Equal(rafting.Score, SavedScore(MiniGame.Rafting));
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
            Engine.Sounds("SnakesWin", "SnakesFail1");
            var game = Build<SnakesMinigame>(MiniGame.Snakes);
            game.gameObject.SetActive(true);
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
            Services(MiniGame.Snowfall);
            var root = Host.Minigames.Snowfall();
            PlayerPrefs.DeleteKey("SnowfallTutorialCompleted");
            Engine.Sounds("SND_SNOWFALL_TUTOR_1", "SND_SNOWFALL_TUTOR_2");
            // Nothing is caught: the flakes fall past the player.
            root.GetComponentInChildren<BoxCollider2D>(true).size = Vector2.one;
            var pointer = root.transform.Find("Pointer").gameObject;
            var buttons = root.GetComponentsInChildren<TutorialObject>(true);
            var (left, right) = (buttons[0], buttons[1]);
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
