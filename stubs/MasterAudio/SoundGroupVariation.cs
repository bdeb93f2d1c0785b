// Stand-in for a Master Audio variation (DarkTonic.MasterAudio): a silent voice that is "playing" for its length.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class SoundGroupVariation : MonoBehaviour
    {
        public delegate void SoundFinishedEventHandler();

        /// <summary>Seconds a play lasts (the clip's length); 0 means no clip, which plays DefaultLength.</summary>
        public float clipLength;
        public bool audioLoops;

        public const float DefaultLength = 1f;

        private float _endTime;

        /// <summary>Raised once when the current play ends or is stopped; the handlers are dropped then.</summary>
        public event SoundFinishedEventHandler SoundFinished;

        public bool AudioLoops => audioLoops;
        public bool IsPlaying { get; private set; }
        internal Transform FollowTransform { get; private set; }

        /// <summary>Starts a play after the delay, on unscaled engine time; a play still running is stopped first.</summary>
        internal void Play(float delay, Transform follow)
        {
            Stop();
            IsPlaying = true;
            FollowTransform = follow;
            _endTime = Time.unscaledTime + delay + (clipLength > 0 ? clipLength : DefaultLength);
        }

        internal void Stop()
        {
            if (!IsPlaying) return;
            IsPlaying = false;
            FollowTransform = null;
            var finished = SoundFinished;
            SoundFinished = null;
            finished?.Invoke();
        }

        private void Update()
        {
            if (IsPlaying && !audioLoops && Time.unscaledTime >= _endTime) Stop();
        }
    }
}
