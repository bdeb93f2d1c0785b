// Engine stand-in: coroutines (Coroutine, the yield instructions) and the scheduler the player loop resumes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal IEnumerator Root;
        internal string MethodName;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal object Waiting;
        internal int WaitFrame;
        internal float WaitUntilTime;
        internal bool Done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) => Seconds = seconds;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float _until;
        /// <summary>
        /// The deadline is set when the object is built, so an instance yielded again later does
        /// not wait; Unity starts the timer at the first check and resets it when the wait ends.
        /// </summary>
        public WaitForSecondsRealtime(float time) => _until = Time.realtimeSinceStartup + time;
        public override bool keepWaiting => Time.realtimeSinceStartup < _until;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) => _predicate = predicate;
        public override bool keepWaiting => !_predicate();
    }

    internal static class Coroutines
    {
        internal static List<Coroutine> All = new List<Coroutine>();

        public static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var c = new Coroutine { Owner = owner, Root = routine, MethodName = methodName };
            c.Stack.Push(routine);
            All.Add(c);
            Step(c);
            return c;
        }

        public static void Stop(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (var c in All.ToArray())
                if (c.Owner == (object)owner && match(c)) Finish(c);
        }

        private static void Finish(Coroutine c)
        {
            c.Done = true;
            All.Remove(c);
        }

        // Phase: "update" (after Update), "fixed" (after FixedUpdate), "end" (end of frame).
        public static void Resume(string phase)
        {
            foreach (var c in All.ToArray())
            {
                if (c.Done) continue;
                if (!Object.Alive(c.Owner)) { Finish(c); continue; }
                if (Ready(c, phase)) Step(c);
            }
        }

        private static bool Ready(Coroutine c, string phase)
        {
            switch (c.Waiting)
            {
                case WaitForEndOfFrame _: return phase == "end";
                case WaitForFixedUpdate _: return phase == "fixed";
            }
            if (phase != "update" || Time.frameCount <= c.WaitFrame) return false;
            switch (c.Waiting)
            {
                case WaitForSeconds _: return Time.time >= c.WaitUntilTime;
                case Coroutine other: return other.Done;
                case AsyncOperation op: return op.isDone;
                case IEnumerator custom: return !custom.MoveNext();
                default: return true;
            }
        }

        // Runs the coroutine until its next yield that waits.
        private static void Step(Coroutine c)
        {
            while (!c.Done)
            {
                if (!Object.Alive(c.Owner)) { Finish(c); return; }
                var e = c.Stack.Peek();
                bool moved;
                try { moved = e.MoveNext(); }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    Finish(c);
                    return;
                }
                if (!moved)
                {
                    c.Stack.Pop();
                    if (c.Stack.Count > 0) continue;
                    Finish(c);
                    // what waits on this coroutine goes on in the same frame
                    foreach (var waiter in All.ToArray()) if (waiter.Waiting == c) Step(waiter);
                    return;
                }
                var y = e.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction))
                {
                    c.Stack.Push(nested);
                    continue;
                }
                c.Waiting = y;
                c.WaitFrame = Time.frameCount;
                if (y is WaitForSeconds w) c.WaitUntilTime = Time.time + w.Seconds;
                if (y is Coroutine other && other.Done) continue;
                return;
            }
        }
    }
}
