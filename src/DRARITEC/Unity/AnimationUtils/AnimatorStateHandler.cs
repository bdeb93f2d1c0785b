using System;
using System.Collections.Generic;
using UnityEngine;

namespace DRARITEC.Unity.AnimationUtils
{
    /// <summary>
    /// Calls handlers when the Animator enters or leaves a state (full path, e.g. "Base Layer.Idle")
    /// and when the state's normalized time passes a mark; Update must run every frame.
    /// </summary>
    public class AnimatorStateHandler
    {
        private readonly int _layer;
        private readonly Dictionary<int, List<Action>> _enterHandlers = new Dictionary<int, List<Action>>();
        private readonly Dictionary<int, List<Action>> _leaveHandlers = new Dictionary<int, List<Action>>();
        private readonly Dictionary<int, List<KeyValuePair<float, Action>>> _timedHandlers = new Dictionary<int, List<KeyValuePair<float, Action>>>();
        private int _currentState;
        private float _lastTime;

        /// <summary>
        /// A null layer watches the base layer (0).
        /// </summary>
        public AnimatorStateHandler(Animator animator, int? layer)
        {
            Animator = animator;
            _layer = layer ?? 0;
        }

        public Animator Animator { get; set; }

        public bool this[string parameter]
        {
            get { return Animator.GetBool(parameter); }
            set { Animator.SetBool(parameter, value); }
        }

        public void AddEnterHandler(string stateName, Action handler)
        {
            Add(_enterHandlers, stateName, handler);
        }

        public void AddLeaveHandler(string stateName, Action handler)
        {
            Add(_leaveHandlers, stateName, handler);
        }

        /// <summary>
        /// Called each time the state's normalized time (within a loop) passes normalizedTime.
        /// </summary>
        public void AddHandler(string stateName, Action handler, float normalizedTime)
        {
            Add(_timedHandlers, stateName, new KeyValuePair<float, Action>(normalizedTime, handler));
        }

        public void Update()
        {
            if (Animator == null || !Animator.isActiveAndEnabled)
            {
                return;
            }
            var info = Animator.GetCurrentAnimatorStateInfo(_layer);
            if (info.fullPathHash != _currentState)
            {
                var previous = _currentState;
                _currentState = info.fullPathHash;
                // Just below zero, so marks at 0 fire on the first frame of the state.
                _lastTime = -0.0001f;
                Invoke(_leaveHandlers, previous);
                Invoke(_enterHandlers, _currentState);
            }

            List<KeyValuePair<float, Action>> timed;
            if (_timedHandlers.TryGetValue(_currentState, out timed))
            {
                var time = info.normalizedTime;
                foreach (var pair in timed.ToArray())
                {
                    // Fires when the mark lies in (last, now] of the same or a later loop.
                    var loops = Math.Floor(time - pair.Key) - Math.Floor(_lastTime - pair.Key);
                    if (loops > 0)
                    {
                        pair.Value();
                    }
                }
                _lastTime = time;
            }
        }

        private static void Add<T>(Dictionary<int, List<T>> handlers, string stateName, T handler)
        {
            var hash = Animator.StringToHash(stateName);
            List<T> list;
            if (!handlers.TryGetValue(hash, out list))
            {
                handlers[hash] = list = new List<T>();
            }
            list.Add(handler);
        }

        private static void Invoke(Dictionary<int, List<Action>> handlers, int state)
        {
            List<Action> list;
            if (handlers.TryGetValue(state, out list))
            {
                foreach (var handler in list.ToArray())
                {
                    handler();
                }
            }
        }
    }
}
