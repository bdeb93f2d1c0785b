/*
 * Builds one scene per minigame, each as a tree of GameObjects and components whose serialized
 * fields are filled by Set calls that name each field. Register gives EngineHost one scene
 * callback per Built value; the callback runs Build and activates the root it returns. Build picks
 * a builder by MiniGame value. Each builder gets a camera and the game's inactive root from Root,
 * makes its prefabs with EngineHost.BuildPrefab, adds the game's controller to the root, and links
 * children, prefabs and the ScorePanel or CellularFields parts to it. Triggered and the nested
 * Fall stand in for animator logic by moving states from code.
 */
using System.Collections.Generic;
using System.Linq;
using DRARITEC.Animation;
using DRARITEC.DormeNo;
using DRARITEC.DormeNo.Minigames;
using DRARITEC.DormeNo.Minigames.FallingObjects;
using DRARITEC.DormeNo.Minigames.FindPath;
using DRARITEC.DormeNo.Minigames.Rafting;
using DRARITEC.DormeNo.Minigames.Runner;
using DRARITEC.DormeNo.Minigames.Snakes;
using DRARITEC.DormeNo.Minigames.Snakes.Control;
using DRARITEC.DormeNo.Minigames.Snakes.View;
using DRARITEC.DormeNo.Minigames.Snowfall;
using DRARITEC.DormeNo.Minigames.TRC;
using DRARITEC.Unity;
using DRARITEC.UserInput;
using UnityEngine;
using UnityEngine.UI;
using static Host.Make;

namespace Host
{
    /// <summary>
    /// One scene per minigame that has a controller, named after its MiniGame value. Each builder
    /// returns the game's root, inactive, over a camera that maps world units to screen pixels.
    /// </summary>
    public static class Minigames
    {
        /// <summary>
        /// Ten games, in the order Register registers them; every value here has its own case in
        /// Build, with Snakes taken by the default branch.
        /// </summary>
        public static readonly MiniGame[] Built =
        {
            MiniGame.Labyrinth_Leo, MiniGame.Labyrinth_Mila, MiniGame.Memory_Leo, MiniGame.Memory_Yara, MiniGame.Runner_Tig,
            MiniGame.Runner_Yara, MiniGame.Snowfall, MiniGame.FindPath, MiniGame.Rafting, MiniGame.Snakes,
        };

        /// <summary>The tutorials' voice lines (no localization entry, so the key is the sound group's name).</summary>
        public static readonly string[] Voices =
        {
            "SND_MEMORY_TUTOR_1", "SND_MEMORY_TUTOR_2", "SND_FINDPATH_TUTOR_1", "SND_FINDPATH_TUTOR_2", "SND_FINDPATH_TUTOR_3",
            "SND_SNAKES_TUTOR_1", "SND_SNAKES_TUTOR_2", "SND_SNAKES_TUTOR_3", "SND_SNAKES_TUTOR_4",
            "SND_SNOWFALL_TUTOR_1", "SND_SNOWFALL_TUTOR_2", "SND_RAFTING_TUTOR_1", "SND_RAFTING_TUTOR_2",
        };

        /// <summary>
        /// Must run before any of these scenes is loaded by name, since each scene exists only as
        /// the callback registered here.
        /// </summary>
        public static void Register()
        {
            foreach (var game in Built)
            {
                // Since C# 5, each foreach iteration has its own game variable, so each callback
                // builds its own game and not the last one in the list. The scene name is
                // game.ToString(), which is also the name the builders give their roots.
                EngineHost.RegisterScene(game.ToString(), () => Build(game).SetActive(true));
            }
        }

        public static GameObject Build(MiniGame game)
        {
            // Paired values share a builder that takes the game as a parameter. Snowfall, Rafting,
            // FindPath and Snakes each have a fixed builder.
            switch (game)
            {
                case MiniGame.Labyrinth_Leo:
                case MiniGame.Labyrinth_Mila:
                    return Labyrinth(game);
                case MiniGame.Memory_Leo:
                case MiniGame.Memory_Yara:
                    return Memory(game);
                case MiniGame.Runner_Tig:
                case MiniGame.Runner_Yara:
                    return Runner(game);
                case MiniGame.Snowfall:
                    return Snowfall();
                case MiniGame.Rafting:
                    return Rafting();
                case MiniGame.FindPath:
                    return FindPath();
                // Any value without a case, not just Snakes, falls through to the Snakes builder.
                default:
                    return Snakes();
            }
        }

        /// <summary>The camera (world units are screen pixels) and the game's inactive, screen-sized root at the screen's center.</summary>
        private static GameObject Root(string name)
        {
            var camera = new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            camera.orthographic = true;
            // The orthographic size is half the view's height in world units, so half the screen
            // height in pixels gives 1 unit per pixel. For a 1080 px screen the size is 540, and
            // with the camera at y 540 the view spans y 0 to 1080.
            camera.orthographicSize = Screen.height / 2f;
            // At z -10 the camera is in front of the root and its children, which sit at z 0.
            camera.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, -10);
            var root = Make.Ui(name, null, false);
            // Putting the root at the screen's center lets the builders place children by local
            // offsets from the center, such as the spawn points at x plus or minus 500.
            root.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
            return root;
        }

        private static ScorePanel ScorePanel(GameObject parent)
        {
            // The panel's texts and hearts are its children, and the field names are those
            // ScorePanel declares.
            var panel = Child<ScorePanel>(parent, "ScorePanel");
            Set(panel, "_scoreText", Child<Text>(panel.gameObject, "Score"));
            Set(panel, "_stepText", Child<Text>(panel.gameObject, "Steps"));
            // Three hearts named Heart0, Heart1 and Heart2, passed as an array of GameObjects.
            Set(panel, "_hearts", Enumerable.Range(0, 3).Select(i => Child<RectTransform>(panel.gameObject, "Heart" + i).gameObject).ToArray());
            return panel;
        }

        /// <summary>Blank pictures named name1, name2... (show names a revealed card's face).</summary>
        private static Sprite[] Sprites(string name, int count)
        {
            // Numbering starts at 1, so Sprites("Face", 6) gives Face1 to Face6.
            return Enumerable.Range(1, count).Select(i => Make.Sprite(name + i)).ToArray();
        }

        /// <summary>A picture the tutorials place (an arrow, a target).</summary>
        private static GameObject Art(string name)
        {
            // The prefab holds only a RectTransform, so it can be placed in the UI but draws
            // nothing.
            return EngineHost.BuildPrefab(name, go => go.AddComponent<RectTransform>());
        }

        private static T Fader<T>(GameObject parent, string name) where T : Component
        {
            // The faded object is a CanvasGroup child named name, with T added beside it and its
            // "Mask" child set as T's mask.
            var fader = Child<CanvasGroup>(parent, name).gameObject.AddComponent<T>();
            Set(fader, "_mask", Child<RectTransform>(fader.gameObject, "Mask").gameObject);
            return fader;
        }

        public static GameObject Memory(MiniGame game)
        {
            // One card prefab, which the controller copies for each card through originalCard.
            var cardPrefab = EngineHost.BuildPrefab("Card", go =>
            {
                go.AddComponent<RectTransform>();
                go.AddComponent<Animator>();
                go.AddComponent<BoxCollider2D>();
                // The card's controller: "open" enters Open (its flip sound), "true" enters Pair (its
                // stars, from the card's FXContainer, at FxPoint), as the card's saved settings name them.
                AnimatorTransition.Add(go, "open", "Open");
                AnimatorTransition.Add(go, "true", "Pair");
                // The Stars entry lives on the FxPoint child, so the effect appears at that point.
                Make.Add<FXContainer>(Child<RectTransform>(go, "FxPoint").gameObject, ("_containerEntries", new List<FXContainerEntry>
                {
                    new FXContainerEntry { EntryName = "Stars", PrefabFX = EngineHost.BuildPrefab("Stars", fx => fx.AddComponent<PrefabFX>()).GetComponent<PrefabFX>() },
                }));
                // Animator, collider and transitions are added before MemoryCard, so they already
                // exist when the card component is added.
                var c = go.AddComponent<MemoryCard>();
                Set(c, "cardBack", Child<RectTransform>(go, "Back").gameObject);
                // Face down: only the back shows.
                Set(c, "card", Child<RectTransform>(go, "Front").gameObject);
                Set(c, "character", Child<Image>(go, "Character"));
                // The face picture, like the front, starts hidden until the card is turned.
                c.transform.Find("Front").gameObject.SetActive(false);
                c.transform.Find("Character").gameObject.SetActive(false);
            });
            var root = Root(game.ToString());
            var memory = root.AddComponent<MemoryController>();
            var tutorial = root.AddComponent<MemoryTutorial>();
            // The tutorial's target is a child of the root, not part of the card prefab.
            Set(tutorial, "tutorialTarget", Child<RectTransform>(root, "Target").transform);
            // The game value is stored so one controller serves both Memory games.
            Set(memory, "currentGame", game);
            Set(memory, "originalCard", cardPrefab.GetComponent<MemoryCard>());
            // Six face sprites and three special sprites, which are separate arrays on the
            // controller.
            Set(memory, "images", Sprites("Face", 6));
            Set(memory, "specialCard", Sprites("Special", 3));
            // The cards are the board's children, laid out by its grid.
            var grid = Child<GridLayoutGroup>(root, "Board");
            Set(memory, "gameParent", grid.transform);
            // The grid keeps a fixed number of rows, and the layout fills the columns from the
            // cards added to gameParent.
            grid.constraint = GridLayoutGroup.Constraint.FixedRowCount;
            Set(memory, "gameGrid", grid);
            Set(memory, "_scorePanel", ScorePanel(root));
            return root;
        }

        /// <summary>The maze of details named like the level tokens, and a "Pad" to drag on (the hero follows the drag).</summary>
        public static GameObject Labyrinth(MiniGame game)
        {
            // One hero prefab, held by the drawing component and not by the Labyrinth controller.
            var heroPrefab = EngineHost.BuildPrefab("Hero", go =>
            {
                go.AddComponent<RectTransform>();
                go.AddComponent<Animator>();
                Set(go.AddComponent<HeroMovement>(), "_bubble", Child<RectTransform>(go, "Bubble").gameObject);
            });
            var root = Root(game.ToString());
            var labyrinth = root.AddComponent<Labyrinth>();
            var field = Child<RectTransform>(root, "Field");
            // A 300 by 300 px field, given to both the controller and the drawing component as the
            // maze's rectangle.
            field.sizeDelta = new Vector2(300, 300);
            var draw = Child<LabyrinthDraw>(root, "Draw");
            Set(draw, "_labyrinthRect", field);
            Set(draw, "_hero", heroPrefab.GetComponent<HeroMovement>());
            // The arrow prefab's picture is an "Art" child under its RectTransform.
            Set(draw, "_arrowPrefab", EngineHost.BuildPrefab("Arrow", go => Child<RectTransform>(go.AddComponent<RectTransform>().gameObject, "Art")));
            Set(draw, "_targetPrefab", Art("Target"));
            Set(labyrinth, "currentGame", game);
            Set(labyrinth, "_labyrinthRect", field);
            Set(labyrinth, "_labyrinthDraw", draw);
            Set(labyrinth, "_backGround", Child<Image>(root, "Back"));
            Set(labyrinth, "_fader", Child<Image>(root, "Fader"));
            // One Art prefab per detail name, in this order.
            Set(labyrinth, "_details", new[] { "Hero", "Road", "Wall" }.Select(Art).ToArray());
            Set(labyrinth, "_scorePanel", ScorePanel(root));
            // The Pad is created here only as a child of the root; nothing here stores a reference
            // to it.
            Child<Image>(root, "Pad");
            return root;
        }

        /// <summary>
        /// A box collider 2 units wide and deep, height tall.
        /// </summary>
        private static GameObject Obstacle(string name, float height)
        {
            return EngineHost.BuildPrefab(name, go =>
            {
                var box = go.AddComponent<BoxCollider>();
                box.size = new Vector3(2, height, 2);
                // Centering at half the height puts the box's bottom at the object's origin: Block
                // (3) spans y 0 to 3 and Barrier (1.2) spans y 0 to 1.2.
                box.center = new Vector3(0, height / 2, 0);
            });
        }

        /// <summary>
        /// The agent's animator sits on its own GameObject, which is parented under the given
        /// object.
        /// </summary>
        private static RunnerPlayerAgent RunnerAgent(GameObject parent, string name, RunnerController controller)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            var agent = go.AddComponent<RunnerPlayerAgent>();
            Set(agent, "_runnerController", controller);
            Set(agent, "_animator", go.AddComponent<Animator>());
            return agent;
        }

        /// <summary>The track built from the level file, the runner and its opponent, and an "Input" to swipe on.</summary>
        public static GameObject Runner(MiniGame game)
        {
            // The segment's decor, obstacles and coins each get their own child object, so each
            // group can be filled or cleared apart from the others.
            var segmentPrefab = EngineHost.BuildPrefab("Segment", go =>
            {
                var segment = go.AddComponent<Segment>();
                segment.decorController = new GameObject("Decor").AddComponent<DecorController>();
                segment.decorController.transform.SetParent(go.transform);
                segment.obstacles = new GameObject("Obstacles");
                segment.obstacles.transform.SetParent(go.transform);
                segment.coins = new GameObject("Coins");
                segment.coins.transform.SetParent(go.transform);
            });
            var coinPrefab = EngineHost.BuildPrefab("Coin", go =>
            {
                var coin = go.AddComponent<Coin>();
                // The collider and the Graphics child are kept in separate fields of the coin.
                Set(coin, "_colider", go.AddComponent<SphereCollider>());
                var graphics = new GameObject("Graphics");
                graphics.transform.SetParent(go.transform);
                Set(coin, "_graphics", graphics);
            });
            var curve = ScriptableObject.CreateInstance<StorableAnimationCurve>();
            // The curve starts at 0, peaks at 1 halfway and returns to 0 at 1.
            curve.Curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));

            var root = Root(game.ToString());
            var runner = root.AddComponent<RunnerController>();
            var difficulty = root.AddComponent<DifficultyRunner>();
            var parser = Child<ParserRunner>(root, "Track");
            // The parser is set to hold 3 segments.
            Set(parser, "_countLoadSegment", 3);
            Set(parser, "_runnerController", runner);
            Set(parser, "_difficultyRunner", difficulty);
            Set(parser, "_segmentPrefab", segmentPrefab);
            Set(parser, "_coinPrefab", coinPrefab);
            // The two obstacle kinds, ordered Block then Barrier.
            Set(parser, "_obstaclesGO", new List<GameObject> { Obstacle("Block", 3), Obstacle("Barrier", 1.2f) });
            // Decor prefabs with no components of their own.
            Set(parser, "_segmentsGO", new[] { "DecorCave1", "DecorHill1" }.Select(name => EngineHost.BuildPrefab(name, go => { })).ToList());
            Set(parser, "_moneyCurve", curve);

            // Player and opponent are children of Moved, so the Rigidbody and
            // ControllerMovedObjects on Moved carry both of them.
            var moved = new GameObject("Moved");
            moved.transform.SetParent(root.transform);
            var mover = moved.AddComponent<ControllerMovedObjects>();
            Set(mover, "_rb", moved.AddComponent<Rigidbody>());
            Set(mover, "_difficultyRunner", difficulty);
            var player = RunnerAgent(moved, "Player", runner);
            var capsule = player.gameObject.AddComponent<CapsuleCollider>();
            // As a trigger, the capsule reports overlaps without pushing anything. Its center 1
            // unit up, with Unity's default height of 2, puts the bottom of the capsule at the
            // agent's feet.
            capsule.isTrigger = true;
            capsule.center = new Vector3(0, 1, 0);
            var collision = player.gameObject.AddComponent<CollisionChar>();
            // The AI is a component on the opponent.
            var ai = RunnerAgent(moved, "Opponent", runner).gameObject.AddComponent<AIRunner>();
            // The AI's agent field is the opponent's own RunnerPlayerAgent, found on the same
            // GameObject, not the player's.
            Set(ai, "_playerAgent", ai.GetComponent<RunnerPlayerAgent>());
            // The swipe area is a child of the root named "Input".
            var input = Child<TouchGameInput>(root, "Input");

            Set(runner, "currentGame", game);
            Set(runner, "_parserRunner", parser);
            Set(runner, "_movedObjects", mover);
            Set(runner, "_difficultyRunner", difficulty);
            Set(runner, "_playerAgent", player);
            Set(runner, "_collisionChar", collision);
            Set(runner, "_aiRunner", ai);
            Set(runner, "_input", input);
            Set(runner, "_scorePanel", ScorePanel(root));
            return root;
        }

        /// <summary>The board, timer and score fields every cellular game has.</summary>
        private static void CellularFields(CellularGame game, GameObject root, Component cellPrefab)
        {
            // FindPath and Snakes share this layout: cells go under the Field grid, and the root
            // transform serves as the canvas field.
            var field = Child<GridLayoutGroup>(root, "Field");
            Set(game, "_gameField", field);
            Set(game, "_gameParent", field.transform);
            Set(game, "_canvas", root.transform);
            Set(game, "_cellPrefab", cellPrefab);
            Set(game, "_timer", Child<Text>(root, "Timer"));
            var slider = Child<Slider>(root, "Time");
            // The slider's fill is its own "Fill" child, so the slider sets the fill's size from
            // its value.
            slider.fillRect = Child<Image>(slider.gameObject, "Fill").GetComponent<RectTransform>();
            Set(game, "_timeSlider", slider);
            // The points text is nested under a "PointsPanel" child.
            Set(game, "_points", Child<Text>(Child<RectTransform>(root, "PointsPanel").gameObject, "Points"));
        }

        /// <summary>The animator controller's part: the trigger enters the state, which plays for its length, then Idle.</summary>
        private static void Plays(Animator animator, string trigger, string state)
        {
            // Idle is the state the animator starts in and the state Triggered returns to.
            animator.defaultState = "Idle";
            // A separate instance for each animator, so trigger and state names are not shared
            // between prefabs.
            var triggered = ScriptableObject.CreateInstance<Triggered>();
            triggered.Trigger = trigger;
            triggered.State = state;
            animator.behaviours.Add(triggered);
        }

        /// <summary>Cells to tap (each turns its tile), the squirrel, and the food at the exit.</summary>
        public static GameObject FindPath()
        {
            var cellPrefab = EngineHost.BuildPrefab("Cell", go =>
            {
                go.AddComponent<RectTransform>();
                go.AddComponent<Button>();
                // A cell's animator plays LoseGame when its LoseGame trigger is set.
                Plays(go.AddComponent<Animator>(), "LoseGame", "LoseGame");
                go.AddComponent<DRARITEC.Animation.BaseAnimationController>();
                var cell = go.AddComponent<FindPathCell>();
                // Each name is both the child's name and the FindPathCell field it fills, eleven
                // in all.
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
                // Two animators: turning on the root object and the character on the "Body" child.
                Set(player, "_charAnimator", Child<Animator>(go, "Body"));
            });
            var nut = EngineHost.BuildPrefab("nut", go =>
            {
                go.AddComponent<RectTransform>();
                // The nut's Win trigger plays PrizeFindPath.
                Plays(go.AddComponent<Animator>(), "Win", "PrizeFindPath");
                go.AddComponent<DRARITEC.Animation.BaseAnimationController>();
            });

            // The root takes the value's name, which is the name Register gave this scene.
            var root = Root(MiniGame.FindPath.ToString());
            var game = root.AddComponent<FindPathGame>();
            // The tutorial gets its own Target and Arrow prefabs.
            Make.Add<FindPathTutorial>(root, ("_tutorialTargetGameObject", Art("Target")), ("_arrowGameObject", Art("Arrow")));
            CellularFields(game, root, cellPrefab.GetComponent<FindPathCell>());
            Set(game, "currentGame", MiniGame.FindPath);
            Set(game, "_playerPrefab", playerPrefab);
            // The same nut prefab fills the food array and both slots of the environment array.
            Set(game, "_food", new[] { nut });
            Set(game, "_envObjects", new[] { nut, nut });
            // 0.3 is stored as _timeToRun on the game.
            Set(game, "_timeToRun", 0.3f);
            // Two faders built the same way: "Fader" and "PauseFader", each a CanvasGroup with a
            // Mask child.
            Set(game, "_faderAnimation", Fader<FindPathFaderAnimation>(root, "Fader"));
            Set(game, "_pauseAnimation", Fader<FindPathFaderAnimation>(root, "PauseFader"));
            Set(game, "_arrowPosition", root.transform);
            return root;
        }

        private static SnakesSegView Segment(GameObject parent, string name)
        {
            // Each segment view takes its pictures from "Body" and "Back" child images.
            var segment = Child<SnakesSegView>(parent, name);
            Set(segment, "_bodyPart", Child<Image>(segment.gameObject, "Body"));
            Set(segment, "_backPart", Child<Image>(segment.gameObject, "Back"));
            return segment;
        }

        /// <summary>The board of cells; each snake has a ghost (its head's drag proxy) to drag cell by cell.</summary>
        public static GameObject Snakes()
        {
            var cellPrefab = EngineHost.BuildPrefab("Cell", go =>
            {
                go.AddComponent<RectTransform>();
                go.AddComponent<Button>();
                var view = go.AddComponent<SnakesCellView>();
                // Each side of a cell holds a part view with a normal and a custom segment, stored
                // in the field named after the side.
                foreach (var part in new[] { "_rightPart", "_leftPart", "_bottomPart", "_topPart" })
                {
                    var partView = Child<SnakesPartView>(go, part);
                    Set(partView, "_normalSeg", Segment(partView.gameObject, "Normal"));
                    Set(partView, "_customSeg", Segment(partView.gameObject, "Custom"));
                    Set(view, part, partView.gameObject);
                }
                // These four parts are plain children; only their GameObjects are stored.
                foreach (var part in new[] { "_rotationPart", "_obstaclePart", "_bridgePart", "_bridgePartTop" })
                {
                    Set(view, part, Child<RectTransform>(go, part).gameObject);
                }
                // The entry and exit are segment views named Start and Fruit, stored as
                // GameObjects.
                Set(view, "_enterPart", Segment(go, "Start").gameObject);
                Set(view, "_exitPart", Segment(go, "Fruit").gameObject);
                // The four corner segments are children named after their fields.
                foreach (var corner in new[] { "_firstQSprite", "_secondQSprite", "_thirdQSprite", "_fourthQSprite" })
                {
                    Set(view, corner, Segment(go, corner));
                }
                // Border and obstacle lists each hold one child.
                Set(view, "_borders", new[] { Child<RectTransform>(go, "Border").gameObject });
                Set(view, "_obstacles", new[] { Child<RectTransform>(go, "Stone").gameObject });
                // The controller is added after every view part is set up, and the game takes
                // cells through this component.
                go.AddComponent<SnakesCellController>();
            });
            // A ghost pairs head input with its controller, and the game keeps the controller.
            var ghostPrefab = EngineHost.BuildPrefab("Ghost", go =>
            {
                go.AddComponent<RectTransform>();
                go.AddComponent<SnakeHeadInput>();
                go.AddComponent<SnakeGhostController>();
            });
            var headPrefab = EngineHost.BuildPrefab("Head", go =>
            {
                go.AddComponent<RectTransform>();
                var view = go.AddComponent<SnakeHeadView>();
                Set(view, "_headArt", Child<RectTransform>(go, "Art").gameObject);
                Set(view, "_colorizedPart", Child<Image>(go, "Color"));
                // The head's animator sits on the head itself and is given to the head controller.
                Set(go.AddComponent<SnakeHeadController>(), "_headAnimator", go.AddComponent<Animator>());
            });

            var root = Root(MiniGame.Snakes.ToString());
            var game = root.AddComponent<SnakesMinigame>();
            // The hand is an Image on a RectTransform, so it can be drawn in the UI.
            var hand = EngineHost.BuildPrefab("Hand", go => go.AddComponent<RectTransform>().gameObject.AddComponent<Image>());
            Make.Add<SnakesTutorial>(root, ("_hand", hand), ("_arrowGameObject", Art("Arrow")), ("_arrowPosition", root.transform));
            CellularFields(game, root, cellPrefab.GetComponent<SnakesCellController>());
            Set(game, "currentGame", MiniGame.Snakes);
            Set(game, "_ghostPrefab", ghostPrefab.GetComponent<SnakeGhostController>());
            Set(game, "_headPrefab", headPrefab.GetComponent<SnakeHeadController>());
            // Snakes reuses FindPath's fader type.
            Set(game, "_faderAnimation", Fader<FindPathFaderAnimation>(root, "Fader"));
            return root;
        }

        /// <summary>
        /// T is the component added; returning it as BaseFallingObject works because T derives from
        /// that type.
        /// </summary>
        private static BaseFallingObject Flake<T>(string name, bool good) where T : BaseFallingObject
        {
            return EngineHost.BuildPrefab(name, go =>
            {
                go.AddComponent<RectTransform>();
                // The animator carries UniRx's ObservableStateMachineTrigger, which exposes state
                // events as observables.
                go.AddComponent<Animator>().behaviours.Add(ScriptableObject.CreateInstance<UniRx.Triggers.ObservableStateMachineTrigger>());
                go.AddComponent<Fall>();
                var flake = go.AddComponent<T>();
                flake.IsGood = good;
                // The trigger collider is on the "Body" child, which is also the part Fall moves,
                // so hits happen where the object is drawn.
                var part = Child<BoxCollider2D>(go, "Body");
                part.isTrigger = true;
                Set(flake, "_movingPart", part.gameObject);
            }).GetComponent<BaseFallingObject>();
        }

        /// <summary>
        /// The engine's part of a falling object's animator: its clip (5 s at the animator's speed)
        /// moves the moving part down 600 px, from its spawn point to the player's level, then the
        /// animator enters its ground state.
        /// </summary>
        private class Fall : MonoBehaviour
        {
            /// <summary>
            /// Seconds of fall, scaled by the animator's speed and capped at 5.
            /// </summary>
            private float _time;

            public void Update()
            {
                var animator = GetComponent<Animator>();
                // After 5 s the object stays where it landed, and Ground, played once, is not
                // replayed.
                if (_time >= 5)
                {
                    return;
                }
                // Time.deltaTime stops when time scale is 0, so a paused game also stops the fall.
                // At an animator speed of 2, the 5 s fall takes 2.5 s of real time.
                _time += Time.deltaTime * animator.speed;
                // 120 px per second for 5 s gives 600 px. At 2.5 s the part is at y -300, and at 5
                // s it is at -600.
                GetComponent<BaseFallingObject>().MovingPart.transform.localPosition = new Vector3(0, -120 * Mathf.Min(_time, 5), 0);
                if (_time >= 5)
                {
                    animator.Play("Ground");
                }
            }
        }

        /// <summary>
        /// A falling objects game: spawn points 500 px left and right of the center, the player
        /// under the left one, its box wide enough to catch whatever falls to its level, and an
        /// "Input" over the screen (the player walks toward the side held); the tutorial wakes
        /// first, with its voice lines, its pointer and its two buttons hidden until it shows them.
        /// </summary>
        private static T FallingObjects<T, TPlayer>(MiniGame game, params BaseFallingObject[] objects)
            where T : BaseFallingObjectMinigame where TPlayer : BasePlayerObject
        {
            var root = Root(game.ToString());
            // The game's name in upper case gives the voice keys: Snowfall makes
            // SND_SNOWFALL_TUTOR_1 and _2, and Rafting makes SND_RAFTING_TUTOR_1 and _2, both in
            // Voices.
            var voice = "SND_" + game.ToString().ToUpper() + "_TUTOR_";
            // The tutorial component is added before the minigame component, and its pointer
            // starts hidden.
            Make.Add<FallingObjectsTutorial>(root, ("_tutorialSounds", new[] { voice + 1, voice + 2 }),
                ("_tutorialTarget", Make.Ui("Pointer", root.transform, false, 100)),
                ("_tutorialButtonLeft", TutorialButton(root, "Left", -700)), ("_tutorialButtonRight", TutorialButton(root, "Right", 700)));
            var minigame = root.AddComponent<T>();
            Set(minigame, "currentGame", game);
            // One difficulty level: 2 good and 1 bad object, 2 s to the ground, one spawn a
            // second, played once. Half speed is set to half the normal speed.
            minigame.Config = new BaseFallingObjectMinigame.FallingObjectsConfig
            {
                Levels = new List<BaseFallingObjectMinigame.DifficultyLevel>
                {
                    new BaseFallingObjectMinigame.DifficultyLevel { NumberOfGoodObjects = 2, NumberOfBadObjects = 1, ObjectTimeToReachGround = 2, SpawnInterval = 1, NumberOfRepeats = 1 }
                },
                CharacterNormalSpeed = 0.5f,
                CharacterHalfSpeed = 0.25f,
                TimeToRestoreHp = 30
            };
            // The falling prefabs are passed in the order given, good first in both callers.
            Set(minigame, "FallingObjects", objects);
            Set(minigame, "ScoreText", Child<Text>(root, "Score"));
            // Two spawn points, both named "SpawnPoint", 300 px above the center.
            foreach (var x in new[] { -500f, 500f })
            {
                Child<SpawnPoint>(root, "SpawnPoint").transform.localPosition = new Vector3(x, 300, 0);
            }
            var player = Make.Ui("Player", root.transform, true, 100);
            // 600 px below a spawn point (300 to -300), the distance Fall moves an object, so
            // falling objects end at the player's level.
            player.transform.localPosition = new Vector3(-500, -300, 0);
            player.AddComponent<Rigidbody2D>();
            // From x -500, a 2000 px box spans -1500 to 500, covering both spawn columns, -500 and
            // 500.
            player.AddComponent<BoxCollider2D>().size = new Vector2(2000, 100);
            var playerObject = player.AddComponent<TPlayer>();
            Set(playerObject, "_animator", player.AddComponent<Animator>());
            // Only the Snowfall player gets a head animator, from its "Head" child.
            if (playerObject is SnowfallPlayerObject)
            {
                Set(playerObject, "_headAnimator", Child<Animator>(player, "Head"));
            }
            // The Image gives the Input object a surface for pointer events over its rect.
            Make.Ui("Input", root.transform).AddComponent<Image>().gameObject.AddComponent<UserInput>();
            return minigame;
        }

        /// <summary>A tutorial's button near the bottom, x px from the center, with its highlight; both hidden.</summary>
        private static TutorialObject TutorialButton(GameObject root, string name, float x)
        {
            // Created hidden, so the tutorial decides when to show it.
            var go = Make.Ui(name, root.transform, false, 200);
            go.transform.localPosition = new Vector3(x, -400, 0);
            go.AddComponent<Image>();
            go.AddComponent<Button>();
            // The highlight is the button's own hidden child.
            return Make.Add<TutorialObject>(go, ("_highlight", Make.Ui("Highlight", go.transform, false)));
        }

        public static GameObject Snowfall()
        {
            // Flake falls as a good object and Ice as a bad one.
            return FallingObjects<SnowfallMinigame, SnowfallPlayerObject>(MiniGame.Snowfall,
                Flake<SnowfallFallingObject>("Flake", true), Flake<SnowfallFallingObject>("Ice", false)).gameObject;
        }

        /// <summary>Snowfall's loop on a river: banks of scenery that scroll down and stop on a fatal hit.</summary>
        public static GameObject Rafting()
        {
            // Star is good and Rock is bad, on the same falling objects setup as Snowfall.
            var rafting = FallingObjects<RaftingMinigame, RaftingPlayerObject>(MiniGame.Rafting,
                Flake<RaftingFallingObject>("Star", true), Flake<RaftingFallingObject>("Rock", false));
            // A bank is scenery that scrolls down, drawn by its Sprite child.
            var bank = EngineHost.BuildPrefab("Bank", go =>
            {
                go.AddComponent<ScrollDownObject>();
                Child<SpriteRenderer>(go, "Sprite");
            });
            // Each side's parent is a child named after its field, and each starts with one bank
            // in it.
            foreach (var field in new[] { "_leftSideParent", "_rightSideParent" })
            {
                var parent = Child<RectTransform>(rafting.gameObject, field).gameObject;
                Set(rafting, field, parent);
                Object.Instantiate(bank, parent.transform);
            }
            // Both sides draw from the same one-bank list.
            Set(rafting, "_leftSideObjects", new[] { bank });
            Set(rafting, "_rightSideObjects", new[] { bank });
            return rafting.gameObject;
        }
    }

    /// <summary>A trigger's transition into its state, and the state's exit to Idle once played.</summary>
    internal class Triggered : StateMachineBehaviour
    {
        /// <summary>
        /// Name of the bool parameter that serves as the trigger. It is read and then cleared.
        /// </summary>
        public string Trigger;
        /// <summary>
        /// Name of the state to play, which is also the state matched on the base layer.
        /// </summary>
        public string State;

        /// <summary>
        /// Runs on every update of a state that carries this behaviour.
        /// </summary>
        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // The trigger is checked first, so setting it during State restarts State from the
            // start.
            if (animator.GetBool(Trigger))
            {
                // Clearing the bool means one trigger starts one play.
                animator.SetBool(Trigger, false);
                animator.Play(State);
            }
            else if (stateInfo.fullPathHash == Animator.StringToHash("Base Layer." + State) && stateInfo.normalizedTime >= 1)
            {
                // Returning to Idle is the state's exit, since this animator has no transitions of
                // its own.
                animator.Play("Idle");
            }
        }
    }
}
