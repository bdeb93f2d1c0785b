// Engine stand-in: AndroidJavaObject/AndroidJavaClass. No Java here: each Java class name maps to a small C# handler
// registered with AndroidJavaObject.RegisterClass; calls go to the handler's public method (or field/property for
// GetStatic) of the same name. An unknown class or member logs the call and returns the default.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        private sealed class JavaClass
        {
            public object Statics;
            public Func<object[], object> Create;
        }

        private static readonly Dictionary<string, JavaClass> _classes = new Dictionary<string, JavaClass>();

        private readonly string _className;
        private readonly object _handler;

        // Registers a stand-in for a Java class: `statics` answers CallStatic/GetStatic, `create` makes the object
        // that answers Call on `new AndroidJavaObject(javaName, args)`.
        public static void RegisterClass(string javaName, object statics, Func<object[], object> create = null) =>
            _classes[javaName] = new JavaClass { Statics = statics, Create = create };

        internal static void Reset()
        {
            _classes.Clear();
            Type.GetType("AndroidJavaPlugins.JavaClasses, Plugins")?.GetMethod("Register")?.Invoke(null, null); // plug-in stand-ins (stubs/AndroidJavaPlugins)
        }

        static AndroidJavaObject() => Reset();

        public AndroidJavaObject(string className, params object[] args)
        {
            _className = className;
            if (_classes.TryGetValue(className, out var c) && c.Create != null) _handler = c.Create(args);
            else if (!(this is AndroidJavaClass)) Debug.Log("AndroidJavaObject: no stand-in for new " + className);
        }

        // wraps a handler object returned by another call
        private AndroidJavaObject(object handler, string className, bool wrap)
        {
            _handler = handler;
            _className = className;
        }

        private object Statics => _classes.TryGetValue(_className, out var c) ? c.Statics : null;

        public void Call(string methodName, params object[] args) => Invoke(_handler, methodName, args);
        public ReturnType Call<ReturnType>(string methodName, params object[] args) => Convert<ReturnType>(Invoke(_handler, methodName, args));
        public void CallStatic(string methodName, params object[] args) => Invoke(Statics, methodName, args);
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) => Convert<ReturnType>(Invoke(Statics, methodName, args));

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            var s = Statics;
            var member = s?.GetType().GetMember(fieldName, BindingFlags.Public | BindingFlags.Instance).FirstOrDefault();
            object value = member is FieldInfo f ? f.GetValue(s) : member is PropertyInfo p ? p.GetValue(s) : Missing(fieldName);
            return Convert<FieldType>(value);
        }

        /// <summary>
        /// Does nothing here; Unity's Dispose releases the Java object reference.
        /// </summary>
        public void Dispose() { }

        private object Invoke(object target, string method, object[] args)
        {
            args = args ?? new object[0];
            // Picks the first public method with this name and argument count, without looking at
            // argument types; Java resolves overloads by signature, whereas here the first
            // same-count overload in reflection order is called.
            var m = target?.GetType().GetMethods().FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
            if (m == null) return Missing(method);
            var ps = m.GetParameters();
            var call = args.Select((a, i) => a is AndroidJavaObject j && !ps[i].ParameterType.IsInstanceOfType(a) ? j._handler : a).ToArray();
            return m.Invoke(target, call);
        }

        private object Missing(string member)
        {
            Debug.Log("AndroidJavaObject: no stand-in for " + _className + "." + member);
            return null;
        }

        private static T Convert<T>(object value)
        {
            if (value == null) return default;
            if (value is T t) return t;
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(value, value.GetType().Name, true);
            return (T)System.Convert.ChangeType(value, typeof(T));
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
