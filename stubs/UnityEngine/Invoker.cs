// Engine stand-in: MonoBehaviour.Invoke/InvokeRepeating timers, run by the player loop on scaled time.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal static class Invoker
    {
        private sealed class Entry
        {
            public MonoBehaviour Owner;
            public string Method;
            public float At;
            public float Repeat;
        }

        private static List<Entry> _entries = new List<Entry>();

        internal static void Reset() => _entries = new List<Entry>();

        public static void Add(MonoBehaviour owner, string method, float time, float repeat) =>
            _entries.Add(new Entry { Owner = owner, Method = method, At = Time.time + time, Repeat = repeat });

        public static void Cancel(MonoBehaviour owner, string method) =>
            _entries.RemoveAll(e => e.Owner == (object)owner && (method == null || e.Method == method));

        public static void Run()
        {
            foreach (var e in _entries.OrderBy(e => e.At).ToArray())
            {
                if (!_entries.Contains(e) || e.At > Time.time) continue;
                if (!Object.Alive(e.Owner)) { _entries.Remove(e); continue; }
                if (e.Repeat > 0f) e.At += e.Repeat;
                else _entries.Remove(e);
                Messages.Send(e.Owner, e.Method);
            }
        }
    }
}
