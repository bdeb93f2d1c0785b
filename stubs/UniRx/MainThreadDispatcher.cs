// Replacement for UniRx's MainThreadDispatcher and main-thread scheduler: a hidden DontDestroyOnLoad
// component that runs timed actions, per-frame actions and coroutines inside the engine's frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using UnityEngine;

namespace UniRx
{
    public sealed class MainThreadDispatcher : MonoBehaviour
    {
        private sealed class Timed
        {
            public float Due;
            public long Order;
            public Action Action;
            public bool Cancelled;
        }

        private static MainThreadDispatcher _instance;

        private readonly List<Timed> _timed = new List<Timed>();
        private readonly List<Action> _everyUpdate = new List<Action>();
        private long _order;

        /// <summary>The dispatcher; created again when the old one was destroyed (e.g. by EngineHost.Reset).</summary>
        public static MainThreadDispatcher Instance
        {
            get
            {
                if (_instance == null)
                {
                    var go = new GameObject("MainThreadDispatcher");
                    go.hideFlags = HideFlags.HideInHierarchy;
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<MainThreadDispatcher>();
                }
                return _instance;
            }
        }

        internal static Coroutine StartCoroutineOnMain(IEnumerator routine) => Instance.StartCoroutine(routine);

        /// <summary>Runs the action in the first Update after dueTime of scaled engine time (at the earliest the next one).</summary>
        internal static IDisposable Schedule(TimeSpan dueTime, Action action)
        {
            var dispatcher = Instance;
            var entry = new Timed { Due = Time.time + (float)Math.Max(0, dueTime.TotalSeconds), Order = dispatcher._order++, Action = action };
            dispatcher._timed.Add(entry);
            return System.Reactive.Disposables.Disposable.Create(() => entry.Cancelled = true);
        }

        /// <summary>Runs the action in each Update from the next one on, until disposed.</summary>
        internal static IDisposable EveryUpdate(Action action)
        {
            var dispatcher = Instance;
            dispatcher._everyUpdate.Add(action);
            return System.Reactive.Disposables.Disposable.Create(() => dispatcher._everyUpdate.Remove(action));
        }

        private void Update()
        {
            // Only what is due now and was queued before this frame runs; the rest waits for later frames.
            var due = _timed.FindAll(t => !t.Cancelled && t.Due <= Time.time);
            due.Sort((a, b) => a.Due != b.Due ? a.Due.CompareTo(b.Due) : a.Order.CompareTo(b.Order));
            _timed.RemoveAll(t => t.Cancelled || due.Contains(t));
            foreach (var t in due)
            {
                if (t.Cancelled) continue;
                Run(t.Action);
            }
            foreach (var action in _everyUpdate.ToArray())
            {
                if (_everyUpdate.Contains(action)) Run(action);
            }
        }

        private static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    /// <summary>An Rx scheduler on the engine's scaled clock, as UniRx's main-thread scheduler; actions run in the dispatcher's Update.</summary>
    internal sealed class FrameScheduler : IScheduler
    {
        public static readonly FrameScheduler Instance = new FrameScheduler();

        private static readonly DateTimeOffset Origin = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);

        public DateTimeOffset Now => Origin + TimeSpan.FromSeconds(Time.time);

        public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action)
        {
            return Schedule(state, TimeSpan.Zero, action);
        }

        public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            return Schedule(state, dueTime - Now, action);
        }

        public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            var inner = new System.Reactive.Disposables.SerialDisposable();
            var timer = MainThreadDispatcher.Schedule(dueTime, () => inner.Disposable = action(this, state));
            return new System.Reactive.Disposables.CompositeDisposable(timer, inner);
        }
    }
}
