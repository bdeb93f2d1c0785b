using DRARITEC.DormeNo;
using DRARITEC.DormeNo.Location;
using DRARITEC.UI;
using UnityEngine;
using UnityEngine.Events;

namespace Host
{
    /// <summary>
    /// The sticker packs' sources and windows: a location's secret chest, the reward window and its
    /// four contents, built with the objects and fields their code looks up or binds.
    /// </summary>
    internal static class AlbumJobs
    {
        public static Object[] Windows()
        {
            return new Object[]
            {
                Make.Template<RewardWindow>("RewardWindow").gameObject,
                RewardContent("RewardContent"), RewardContent("CollectRewardContent"),
                RewardContent("MultiRewardContent"), RewardContent("AlbumBuyChestContent"),
            };
        }

        /// <summary>
        /// A chest in the location that gives one premium pack when tapped, once.
        /// </summary>
        public static void SecretChest(float x)
        {
            var go = new GameObject("SecretChest");
            go.transform.position = new Vector3(x, 3, 0);
            new GameObject("Graphics").transform.SetParent(go.transform, false);
            go.AddComponent<BoxCollider>();
            var chest = Make.Add<AddSecretChest>(go, ("_isOneTime", true), ("_chestId", "Glade"));
            var click = new UnityEvent();
            click.AddListener(chest.AddChest);
            Make.Add<UserInputClickInteractiveObject>(go, ("clickEvents", click), ("InteractiveObjectId", SceneInteractiveObjects.None));
        }

        /// <summary>
        /// A reward content whose closing animation reports its end.
        /// </summary>
        private static GameObject RewardContent(string name)
        {
            return Make.Template(name, go =>
            {
                Animated(go, ("close", "CompleteAnimation", 0.5f));
                go.AddComponent<RewardContentAnimationProxy>();
                go.AddComponent<RewardController>();
            });
        }

        /// <summary>
        /// An animator whose clips call their animation event (a method of the object) when the
        /// parameter that starts them has been on for the clip's length.
        /// </summary>
        public static Animator Animated(GameObject go, params (string parameter, string method, float length)[] clips)
        {
            var animator = go.AddComponent<Animator>();
            animator.defaultState = "Idle";
            foreach (var (parameter, method, length) in clips)
            {
                var clip = ScriptableObject.CreateInstance<Clip>();
                clip.Parameter = parameter;
                clip.Method = method;
                clip.Length = length;
                animator.behaviours.Add(clip);
            }
            return animator;
        }
    }

    /// <summary>
    /// An animation clip with one event at its end: starts when its parameter turns on, calls the
    /// event once per start.
    /// </summary>
    internal class Clip : StateMachineBehaviour
    {
        public string Parameter;
        public string Method;
        public float Length;
        private float _time = -1;

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (!animator.GetBool(Parameter))
            {
                _time = -1;
                return;
            }
            if (_time >= Length)
            {
                return;
            }
            _time = Mathf.Max(_time, 0) + Time.deltaTime;
            if (_time >= Length)
            {
                animator.gameObject.SendMessage(Method, null, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
