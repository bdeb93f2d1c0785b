using System.Linq;
using DRARITEC.DormeNo;
using DRARITEC.DormeNo.Minigames;
using DRARITEC.DormeNo.UI;
using DRARITEC.UI;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The ui bundle's part of the minigames: their interface, the pause, countdown, result,
    /// challenge and debug minigame windows; and the place in a location that starts a minigame.
    /// </summary>
    public static class MinigameWindows
    {
        public static GameObject[] All()
        {
            return new[] { Interface(), Pause(), FinalCount(), Result(), Challenge(), DebugMinigames() };
        }

        private static GameObject Interface()
        {
            return Make.Template("MinigameInterface", go =>
            {
                var minigameInterface = go.AddComponent<MiniGameInterface>();
                Make.Button("Back", go.transform, minigameInterface, "ButtonBackClicked");
                var pause = Make.Button("Pause", go.transform, minigameInterface, "ButtonPauseClicked");
                Make.Add<MiniGameInterface>(go, ("_btnPause", pause.gameObject));
            });
        }

        /// <summary>Play starts the window's "Play" state, whose event frame opens the countdown.</summary>
        private static GameObject Pause()
        {
            return Make.Template("MinigamePauseScreen", go =>
            {
                var window = go.AddComponent<PauseWindow>();
                Make.Button("Play", go.transform, window, "Play");
                var animator = Animator(go, 0);
                AnimatorTransition.Add(go, "Play", "Play");
                Make.Add<PauseWindow>(go, ("_animator", animator));
            });
        }

        /// <summary>The 3 s countdown after a pause; its animator's event frame is at the end.</summary>
        private static GameObject FinalCount()
        {
            return Make.Template("FinalCount", go =>
            {
                var animator = Animator(Make.Ui("Count", go.transform), 1);
                animator.defaultState = "Count";
                animator.stateLength = 3;
                Make.Add<Window>(go);
            });
        }

        /// <summary>An animator on unscaled time (the game is frozen meanwhile) raising its event at the given fraction of a state.</summary>
        private static Animator Animator(GameObject go, float eventFrame)
        {
            var animator = go.AddComponent<Animator>();
            animator.updateMode = AnimatorUpdateMode.UnscaledTime;
            var animationEvent = ScriptableObject.CreateInstance<MechanimAnimationEvent>();
            Make.Set(animationEvent, "_frameToRaiseEvent", eventFrame);
            animator.behaviours.Add(animationEvent);
            return animator;
        }

        public static GameObject Result()
        {
            return Make.Template("MinigameResultScreen_end", go =>
            {
                var window = go.AddComponent<EndBriefWindow>();
                var animation = Make.Ui("Animation", go.transform);
                animation.AddComponent<ResultScreenAnimationProxy>();
                var animator = animation.AddComponent<Animator>();
                animator.defaultState = "Open";
                animator.behaviours.Add(ScriptableObject.CreateInstance<ResultClips>());
                Make.Button("Replay", go.transform, window, "Replay");
                Make.Button("Close", go.transform, window, "Cancel");
                Make.Add<EndBriefWindow>(go, ("_chestToAlbum", animator));
            });
        }

        private static GameObject Challenge()
        {
            return Make.Template("ChallengeWindow", go =>
            {
                var window = go.AddComponent<ChallengeWindow>();
                Make.Button("Confirm", go.transform, window, "Confim");
                Make.Button("Cancel", go.transform, window, "Cancel");
                Make.Add<ChallengeWindow>(go);
            });
        }

        /// <summary>The game's debug window: a button per minigame.</summary>
        private static GameObject DebugMinigames()
        {
            return Make.Template("DebugMiniGameWin", go =>
            {
                var window = go.AddComponent<DebugMiniGame>();
                foreach (var game in Minigames.Built)
                {
                    Make.Button(game.ToString(), go.transform, window, "GoToMiniGame", game.ToString());
                }
                Make.Button("Close", go.transform, window, "Close");
                Make.Add<DebugMiniGame>(go);
            });
        }

        /// <summary>The location's object that starts the minigame when tapped (its click event calls MiniGameStartPoint.GoToMiniGame).</summary>
        public static void StartPoint(MiniGame game, SceneInteractiveObjects id, float x)
        {
            var go = Locations.Prop(id.ToString(), x);
            var start = Make.Add<MiniGameStartPoint>(go, ("_miniGame", game));
            Locations.Clicked(go, start.GoToMiniGame, id);
        }
    }

    /// <summary>
    /// The result screen's animator controller: each state raises its first event (a method of
    /// ResultScreenAnimationProxy) on entry and its second when it has played, then takes the
    /// first transition whose parameter is on, using the parameter up. Open readies the chest (the
    /// window freezes the game) and hands over to the fail or the chest path; each flight of a
    /// chest ends on the album; both paths end by showing the replay button.
    /// </summary>
    internal class ResultClips : StateMachineBehaviour
    {
        private static readonly (string state, string enter, string end, string[] next)[] States =
        {
            ("Open", "CheastReady", "CheastEnd", new[] { "FailReplay", "Fail", "GetOne", "Chest" }),
            ("Fail", "FailIdleStart", "ReplayButtonShow", new string[0]),
            ("Chest", "OnceChestStart", "ChestFlyEnd", new[] { "One", "Fly", "ChestEnd", "End" }),
            ("Fly", null, "ChestFlyEnd", new[] { "One", "Fly", "ChestEnd", "End" }),
            ("End", null, "ReplayButtonShow", new string[0]),
        };
        private bool _ended;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            _ended = false;
            Raise(animator, State(stateInfo).enter);
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (stateInfo.normalizedTime < 1)
            {
                return;
            }
            var state = State(stateInfo);
            if (!_ended)
            {
                _ended = true;
                Raise(animator, state.end);
            }
            for (var i = 0; i < state.next.Length; i += 2)
            {
                if (animator.GetBool(state.next[i]))
                {
                    animator.SetBool(state.next[i], false);
                    animator.Play(state.next[i + 1]);
                    return;
                }
            }
        }

        private static (string state, string enter, string end, string[] next) State(AnimatorStateInfo stateInfo)
        {
            return States.First(s => Animator.StringToHash(s.state) == stateInfo.shortNameHash);
        }

        private static void Raise(Animator animator, string method)
        {
            if (method != null)
            {
                animator.gameObject.SendMessage(method);
            }
        }
    }

    /// <summary>The animator controller's part: enters the state when the bool parameter turns on.</summary>
    internal class AnimatorTransition : MonoBehaviour
    {
        public string Parameter;
        public string State;
        private bool _on;

        public static void Add(GameObject go, string parameter, string state)
        {
            var transition = go.AddComponent<AnimatorTransition>();
            transition.Parameter = parameter;
            transition.State = state;
        }

        public void Update()
        {
            var animator = GetComponent<Animator>();
            var on = animator.GetBool(Parameter);
            if (on && !_on)
            {
                animator.Play(State);
            }
            _on = on;
        }
    }
}
