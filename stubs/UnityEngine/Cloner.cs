// Engine stand-in: Instantiate. Copies a GameObject hierarchy (or an asset) with the serialized fields of every
// component (public and [SerializeField]; [Serializable] classes, lists and arrays deep) and remaps references
// to objects inside the copied hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        private static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();
        private static readonly object Skip = new object();

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, (Vector3 pos, Quaternion rot)? at)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) return CloneAsset(original);

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            bool was = Engine.BuildingTemplate;
            Engine.BuildingTemplate = parent != null && parent.gameObject._template;
            Engine.Deferred++;
            GameObject copy;
            try
            {
                copy = CopyObjects(source, map);
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
                copy.name = source.name + "(Clone)";
                copy.transform.SetParent(parent, worldSpace);
                if (at != null)
                {
                    copy.transform.position = at.Value.pos;
                    copy.transform.rotation = at.Value.rot;
                }
            }
            finally
            {
                Engine.Deferred--;
                Engine.BuildingTemplate = was;
            }
            Engine.Refresh(copy);
            return original is Component ? (Object)map[original] : copy;
        }

        private static GameObject CopyObjects(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer, hideFlags = source.hideFlags };
            copy._activeSelf = source._activeSelf;
            if (source.transform is RectTransform) copy.AddComponent<RectTransform>();
            source.transform.CopyTo(copy.transform);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var c in source._components.Skip(1).Where(Object.Alive))
            {
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.Attach(copy);
                copy._components.Add(cc);
                map[c] = cc;
                if (c is Behaviour b) ((Behaviour)cc).enabled = b.enabled;
            }
            foreach (var child in source.transform._children.ToArray())
                CopyObjects(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        private static Object CloneAsset(Object original)
        {
            Object copy;
            if (original is ScriptableObject)
            {
                copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
                ((ScriptableObject)copy).Wake();
            }
            else copy = original.ShallowCopy();
            copy.name = original.name + "(Clone)";
            return copy;
        }

        // The fields the engine serializes (for engine types: all their own fields, so stand-in components copy).
        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (_fields.TryGetValue(type, out var found)) return found;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) &&
                 t != typeof(ScriptableObject) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType) &&
                        (engine || f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                        list.Add(f);
            }
            return _fields[type] = list.ToArray();
        }

        // As the engine's serializer does for a new component: null lists, arrays and [Serializable] classes get an empty instance.
        internal static void FillSerialized(object target, int depth = 0)
        {
            foreach (var f in SerializedFields(target.GetType()))
            {
                var t = f.FieldType;
                if (f.GetValue(target) != null || typeof(Object).IsAssignableFrom(t) || t == typeof(string) || t.IsValueType || t.IsAbstract) continue;
                if (t.IsArray && t.GetArrayRank() == 1) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if ((t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) || (t.Attributes & TypeAttributes.Serializable) != 0 && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    var value = Activator.CreateInstance(t);
                    f.SetValue(target, value);
                    if (!t.IsGenericType && depth < 7) FillSerialized(value, depth + 1);
                }
            }
        }

        private static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (var f in SerializedFields(from.GetType()))
            {
                var v = CloneValue(f.GetValue(from), map);
                if (v != Skip) f.SetValue(to, v);
            }
        }

        private static object CloneValue(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                // A null field stays null in the copy, while Unity's serializer gives back a null
                // list, array or [Serializable] class field as an empty instance.
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return value;
                case Delegate _: return Skip;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++)
                    {
                        var e = CloneValue(a.GetValue(i), map);
                        arr.SetValue(e == Skip ? null : e, i);
                    }
                    return arr;
            }
            var type = value.GetType();
            if (type.IsValueType) return value;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var e in (IList)value)
                {
                    var c = CloneValue(e, map);
                    if (c != Skip) list.Add(c);
                }
                return list;
            }
            bool engine = type.Assembly == typeof(Object).Assembly;
            if (type.Namespace != null && type.Namespace.StartsWith("System")) return Skip;
            if ((type.Attributes & TypeAttributes.Serializable) == 0 && !engine) return Skip;
            var copy = Activator.CreateInstance(type, true);
            CopyFields(value, copy, map);
            return copy;
        }
    }
}
