// Engine stand-in: Animator with parameters and a plain state model; the current state's
// normalizedTime advances with time (length 1 s by default) and its StateMachineBehaviours get
// OnStateEnter/Update/Exit. No transitions run: Play (by the code or the host) changes the state.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AnimatorUpdateMode { UnscaledTime = 2 }

    public struct AnimatorStateInfo
    {
        public int fullPathHash;
        public int shortNameHash;
        public float normalizedTime;
        public float length;
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
        public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
    }

    public class Animator : Behaviour
    {
        private static readonly Dictionary<int, string> Names = new Dictionary<int, string>();

        private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
        private AnimatorStateInfo _state;
        private bool _entered;
        private int _behavioursOwner;

        public float speed = 1f;
        public AnimatorUpdateMode updateMode;
        /// <summary>Stand-in: the state the animator enters on its first frame, if any.</summary>
        public string defaultState;
        /// <summary>Stand-in: length in seconds of every state.</summary>
        public float stateLength = 1f;
        /// <summary>Stand-in: the state machine behaviours, attached by the host.</summary>
        public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();

        public Vector3 rootPosition { get { return transform.position; } }
        public Quaternion rootRotation { get { return transform.rotation; } }

        public static int StringToHash(string name)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (var c in name) hash = (hash ^ c) * 16777619;
                Names[hash] = name;
                return hash;
            }
        }

        public T GetBehaviour<T>() where T : StateMachineBehaviour { return Behaviours().OfType<T>().FirstOrDefault(); }

        /// <summary>Each animator gets its own copies of the attached behaviours (a clone copies the list).</summary>
        private StateMachineBehaviour[] Behaviours()
        {
            if (_behavioursOwner != GetInstanceID())
            {
                behaviours = behaviours.Select(b => Instantiate(b)).ToList();
                _behavioursOwner = GetInstanceID();
            }
            return behaviours.ToArray();
        }

        public bool GetBool(string name) { return Get<bool>(name); }
        public void SetBool(string name, bool value) { _parameters[name] = value; }
        public void SetInteger(string name, int value) { _parameters[name] = value; }
        public void SetFloat(string name, float value) { _parameters[name] = value; }
        public void SetFloat(int id, float value) { SetFloat(Names.TryGetValue(id, out var n) ? n : id.ToString(), value); }
        public void SetTrigger(string name) { _parameters[name] = true; }

        private T Get<T>(string name) { return _parameters.TryGetValue(name, out var v) && v is T t ? t : default(T); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return _state; }

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
            Play(StringToHash(stateName), layer, normalizedTime);
        }

        /// <summary>Leaves the current state (OnStateExit) and enters the given one (OnStateEnter).</summary>
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            if (_entered) foreach (var b in Behaviours()) b.OnStateExit(this, _state, 0);
            var name = Names.TryGetValue(stateNameHash, out var n) ? n : null;
            var shortName = name == null ? null : name.Substring(name.LastIndexOf('.') + 1);
            _state = new AnimatorStateInfo
            {
                fullPathHash = name == null ? stateNameHash : StringToHash(name.Contains(".") ? name : "Base Layer." + name),
                shortNameHash = name == null ? stateNameHash : StringToHash(shortName),
                normalizedTime = normalizedTime < 0f ? 0f : normalizedTime,
                length = stateLength
            };
            _entered = true;
            foreach (var b in Behaviours()) b.OnStateEnter(this, _state, 0);
        }

        /// <summary>One frame: enters the default state the first time, then advances the state and calls OnStateUpdate.</summary>
        internal void Tick(float deltaTime, float unscaledDeltaTime)
        {
            if (!isActiveAndEnabled) return;
            if (!_entered && !string.IsNullOrEmpty(defaultState)) Play(defaultState);
            var dt = updateMode == AnimatorUpdateMode.UnscaledTime ? unscaledDeltaTime : deltaTime;
            _state.normalizedTime += dt * speed / (stateLength > 0f ? stateLength : 1f);
            if (_entered) foreach (var b in Behaviours()) b.OnStateUpdate(this, _state, 0);
        }
    }
}
