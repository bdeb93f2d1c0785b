// Engine stand-in: legacy Animation; Play runs its clips for their length (1 s by default) divided by speed.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationState
    {
        public float speed = 1f;
        public float length = 1f;
    }

    public class Animation : Behaviour, IEnumerable
    {
        private bool _played;
        private float _startTime;

        /// <summary>Stand-in: the clip states; one default state when the host sets none.</summary>
        public List<AnimationState> states = new List<AnimationState> { new AnimationState() };

        public bool isPlaying
        {
            get
            {
                if (!_played || !isActiveAndEnabled) return false;
                var elapsed = Time.time - _startTime;
                foreach (var s in states)
                    if (s.speed > 0f && elapsed * s.speed < s.length) return true;
                return false;
            }
        }

        public bool Play()
        {
            _played = true;
            _startTime = Time.time;
            return true;
        }

        public void Stop() { _played = false; }

        public IEnumerator GetEnumerator() { return states.GetEnumerator(); }
    }
}
