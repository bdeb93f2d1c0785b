// Stand-in part of Master Audio (DarkTonic.MasterAudio): the volume fades of groups, buses and playlists.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    /// <summary>Fades over unscaled engine time (the audio clock), one per key; a zero time sets the value and calls back at once.</summary>
    internal sealed class VolumeFades
    {
        private sealed class Fade
        {
            public object Key;
            public Action<float> Set;
            public float From, To, Time, Elapsed;
            public Action Done;
        }

        private readonly List<Fade> _fades = new List<Fade>();

        public void Cancel(object key) => _fades.RemoveAll(f => Equals(f.Key, key));

        public void Start(object key, Func<float> get, Action<float> set, float to, float time, Action done)
        {
            Cancel(key);
            if (time <= 0)
            {
                set(to);
                done?.Invoke();
                return;
            }
            _fades.Add(new Fade { Key = key, Set = set, From = get(), To = to, Time = time, Done = done });
        }

        /// <summary>Called in the owner's Update.</summary>
        public void Tick()
        {
            foreach (var fade in _fades.ToArray())
            {
                if (!_fades.Contains(fade)) continue;
                fade.Elapsed += UnityEngine.Time.unscaledDeltaTime;
                var t = Mathf.Clamp01(fade.Elapsed / fade.Time);
                fade.Set(Mathf.Lerp(fade.From, fade.To, t));
                if (t < 1) continue;
                _fades.Remove(fade);
                fade.Done?.Invoke();
            }
        }
    }
}
