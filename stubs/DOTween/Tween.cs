// Replacement for DOTween's tweens (DG.Tweening): Tween, Tweener and Sequence that interpolate over the engine's time.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum Ease
    {
        Linear,
        InOutSine,
        OutQuad,
        InOutCirc
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum RotateMode
    {
        Fast
    }

    public enum PathType
    {
        Linear
    }

    public enum PathMode
    {
        Full3D
    }

    /// <summary>
    /// A tween: waits its delay, then runs its loops over Position (seconds since the delay ended),
    /// rendering each loop's fraction, with callbacks. Top-level tweens are ticked by DOTweenComponent
    /// and killed on completion; tweens in a Sequence are moved by it.
    /// </summary>
    public abstract class Tween
    {
        internal object Target;
        internal float Delay;
        internal int Loops = 1;
        internal LoopType LoopType;
        internal Ease Ease = Ease.OutQuad;
        internal bool Unscaled;
        internal TweenCallback OnPlayCallback, OnUpdateCallback, OnCompleteCallback;
        internal TweenCallback<int> OnWaypointChangeCallback;
        internal Sequence Parent;
        internal bool Active = true;
        internal bool Started;
        internal bool IsComplete;
        internal float Position;

        private float _delayDone;
        private int _loopsDone;

        internal abstract float Duration { get; }

        internal float FullDuration => Loops < 0 ? float.PositiveInfinity : Duration * Loops;

        /// <summary>Captures start values when the tween first starts.</summary>
        internal virtual void Startup()
        {
        }

        /// <summary>Shows the state at fraction u (0..1) of a loop, which is time u * Duration into it.</summary>
        internal abstract void Render(float u);

        /// <summary>The target is null or destroyed (a DOTween.To tween's target is its setter); the tween is dropped.</summary>
        internal virtual bool TargetGone => Target == null || Target is UnityEngine.Object o && o == null;

        internal void Tick(float dt)
        {
            if (_delayDone < Delay)
            {
                _delayDone += dt;
                if (_delayDone < Delay) return;
                dt = _delayDone - Delay;
            }
            GoTo(Position + dt, true);
        }

        internal void Begin()
        {
            Started = true;
            Startup();
            OnPlayCallback?.Invoke();
        }

        /// <summary>Moves to pos; with callbacks forwards (update, waypoints, completion), without them as a rewind.</summary>
        internal void GoTo(float pos, bool callbacks)
        {
            if (!Started) Begin();
            var d = Duration;
            var full = FullDuration;
            if (d <= 0) pos = full = 0;
            if (pos > full) pos = full;
            Position = pos;
            int loop;
            float local;
            if (d <= 0)
            {
                loop = 0;
                local = 1;
            }
            else
            {
                loop = (int)(pos / d);
                local = (pos - loop * d) / d;
                if (Loops >= 0 && loop >= Loops)
                {
                    loop = Loops - 1;
                    local = 1;
                }
            }
            if (!callbacks)
            {
                _loopsDone = loop;
                IsComplete = false;
            }
            while (_loopsDone < loop)
            {
                RenderLoop(_loopsDone, 1);
                _loopsDone++;
                if (LoopType == LoopType.Restart) OnLoopRestart();
            }
            RenderLoop(loop, local);
            if (!callbacks) return;
            OnUpdateCallback?.Invoke();
            if (pos >= full && !IsComplete)
            {
                IsComplete = true;
                OnCompleteCallback?.Invoke();
            }
        }

        /// <summary>Back to the start state, ready to run again (a nested tween when its sequence restarts).</summary>
        internal void Restart()
        {
            _loopsDone = 0;
            IsComplete = false;
            Position = 0;
            OnLoopRestart();
        }

        /// <summary>A new Restart loop begins.</summary>
        internal virtual void OnLoopRestart()
        {
            if (Started) Render(0);
        }

        private void RenderLoop(int loop, float u)
        {
            Render(LoopType == LoopType.Yoyo && loop % 2 == 1 ? 1 - u : u);
        }

        internal void Kill(bool complete)
        {
            if (!Active) return;
            if (complete && !IsComplete && Loops >= 0) GoTo(FullDuration, true);
            Active = false;
            Parent?.Remove(this);
        }

        internal float Eased(float u)
        {
            switch (Ease)
            {
                case Ease.Linear:
                    return u;
                case Ease.InOutSine:
                    return -(Mathf.Cos(Mathf.PI * u) - 1) / 2;
                case Ease.InOutCirc:
                    return u < 0.5f
                        ? (1 - Mathf.Sqrt(1 - 4 * u * u)) / 2
                        : (Mathf.Sqrt(1 - (2 - 2 * u) * (2 - 2 * u)) + 1) / 2;
                default:
                    return -u * (u - 2);
            }
        }
    }

    public abstract class Tweener : Tween
    {
    }

    /// <summary>Tweens a value from what the getter gives at start to the end value.</summary>
    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly DOGetter<T> _getter;
        private readonly DOSetter<T> _setter;
        private readonly T _endValue;
        private readonly float _duration;
        private readonly Func<T, T, float, T> _lerp;
        private T _startValue;

        public ValueTweener(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            Target = target;
            _getter = getter;
            _setter = setter;
            _endValue = endValue;
            _duration = duration;
            _lerp = lerp;
        }

        internal override float Duration => _duration;

        internal override void Startup() => _startValue = _getter();

        internal override void Render(float u)
        {
            if (TargetGone) return;
            _setter(_lerp(_startValue, _endValue, Eased(u)));
        }
    }

    /// <summary>Moves a transform from where it starts through the waypoints at constant speed.</summary>
    internal sealed class PathTweener : Tweener
    {
        private readonly Transform _transform;
        private readonly Vector3[] _path;
        private readonly float _duration;
        private Vector3[] _points;
        private float[] _lengths;
        private int _waypoint = -1;

        public PathTweener(Transform transform, Vector3[] path, float duration)
        {
            Target = transform;
            _transform = transform;
            _path = path;
            _duration = duration;
        }

        internal override float Duration => _duration;

        internal override void Startup()
        {
            _points = new Vector3[_path.Length + 1];
            _points[0] = _transform.position;
            _path.CopyTo(_points, 1);
            _lengths = new float[_points.Length];
            for (var i = 1; i < _points.Length; i++)
            {
                _lengths[i] = _lengths[i - 1] + Vector3.Distance(_points[i - 1], _points[i]);
            }
        }

        internal override void Render(float u)
        {
            if (TargetGone) return;
            var total = _lengths[_lengths.Length - 1];
            var distance = Eased(u) * total;
            var i = 1;
            while (i < _points.Length - 1 && _lengths[i] < distance) i++;
            var segment = _lengths[i] - _lengths[i - 1];
            var f = segment <= 0 ? 1 : (distance - _lengths[i - 1]) / segment;
            _transform.position = _points[i - 1] + (_points[i] - _points[i - 1]) * f;
            // The waypoint last reached: 0 is the start, i the i-th point of the path.
            var waypoint = f >= 1 || _points.Length == 1 ? i : i - 1;
            if (waypoint == _waypoint) return;
            _waypoint = waypoint;
            OnWaypointChangeCallback?.Invoke(waypoint);
        }
    }

    /// <summary>Tweens placed on a timeline; each starts when the sequence reaches it.</summary>
    public sealed class Sequence : Tween
    {
        private sealed class Entry
        {
            public Tween Tween;
            public float Start;
            public bool Reached;
        }

        private readonly List<Entry> _entries = new List<Entry>();
        private float _duration;
        private float _lastStart;

        internal override float Duration => _duration;

        internal override bool TargetGone => false;

        internal void Insert(float at, Tween tween)
        {
            tween.Parent = this;
            _lastStart = at;
            _entries.Add(new Entry { Tween = tween, Start = at + tween.Delay });
            _duration = Math.Max(_duration, at + tween.Delay + NestedDuration(tween));
        }

        internal void Append(Tween tween) => Insert(_duration, tween);

        internal void Join(Tween tween) => Insert(_lastStart, tween);

        internal void AppendInterval(float interval) => _duration += interval;

        internal void Remove(Tween tween) => _entries.RemoveAll(e => e.Tween == tween);

        /// <summary>A new loop: what ran is rewound last-first, to run again as the sequence reaches it.</summary>
        internal override void OnLoopRestart()
        {
            for (var i = _entries.Count - 1; i >= 0; i--)
            {
                if (!_entries[i].Reached) continue;
                _entries[i].Reached = false;
                _entries[i].Tween.Restart();
            }
        }

        internal override void Render(float u)
        {
            var time = u * _duration;
            var entries = _entries.ToArray();
            // Tweens that go back (a yoyo loop) are rewound last-first, then the others go forward in order.
            for (var i = entries.Length - 1; i >= 0; i--)
            {
                var t = entries[i].Tween;
                if (!entries[i].Reached) continue;
                if (time < entries[i].Start)
                {
                    entries[i].Reached = false;
                    t.Restart();
                }
                else if (time - entries[i].Start < t.Position)
                {
                    t.GoTo(time - entries[i].Start, false);
                }
            }
            foreach (var entry in entries)
            {
                var t = entry.Tween;
                if (!t.Active || time < entry.Start) continue;
                var pos = Math.Min(time - entry.Start, NestedDuration(t));
                if (entry.Reached && pos <= t.Position) continue;
                entry.Reached = true;
                t.GoTo(pos, true);
            }
        }

        /// <summary>A nested tween runs its loops once each (an endless one a single loop).</summary>
        private static float NestedDuration(Tween t) => t.Duration * (t.Loops < 0 ? 1 : t.Loops);
    }
}
