// Engine stand-in: calls script messages (Awake, Update, SendMessage targets, ...) by name through reflection.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        private static readonly Dictionary<(Type, string, bool), MethodInfo> _cache = new Dictionary<(Type, string, bool), MethodInfo>();

        private static MethodInfo Find(Type type, string name, bool withArg)
        {
            var key = (type, name, withArg);
            if (_cache.TryGetValue(key, out var found)) return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; t != null && t != typeof(object) && found == null; t = t.BaseType)
                foreach (var m in t.GetMethods(flags))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= (withArg ? 1 : 0) &&
                        (found == null || m.GetParameters().Length > found.GetParameters().Length))
                        found = m;
            return _cache[key] = found;
        }

        // Calls the message if the object has it; exceptions are logged as the engine does. Returns whether it was found.
        public static bool Send(object target, string name, object arg = null)
        {
            var m = Find(target.GetType(), name, arg != null);
            if (m == null) return false;
            Invoke(target, m, arg);
            return true;
        }

        // Calls the method and returns its result (used for coroutines started by name and IEnumerator Start).
        public static object Call(object target, string name, object arg)
        {
            var m = Find(target.GetType(), name, arg != null);
            return m == null ? null : Invoke(target, m, arg);
        }

        private static object Invoke(object target, MethodInfo m, object arg)
        {
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }
    }
}
