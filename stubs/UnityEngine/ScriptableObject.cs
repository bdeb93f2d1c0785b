// Engine stand-in: UnityEngine.ScriptableObject (CreateInstance runs Awake/OnEnable; JSON assets fill serialized fields).
using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.Wake();
            return so;
        }

        internal void Wake()
        {
            Messages.Send(this, "Awake");
            Messages.Send(this, "OnEnable");
        }

        internal static ScriptableObject FromJson(Type type, string json)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            JsonConvert.PopulateObject(json, so, new JsonSerializerSettings { ContractResolver = FieldsResolver.Instance });
            so.Wake();
            return so;
        }

        // Reads and writes what the engine serializes: public fields and [SerializeField] fields.
        internal sealed class FieldsResolver : DefaultContractResolver
        {
            internal static readonly FieldsResolver Instance = new FieldsResolver();

            protected override System.Collections.Generic.List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = new System.Collections.Generic.List<MemberInfo>();
                if (!typeof(Object).IsAssignableFrom(objectType) && (objectType.Attributes & TypeAttributes.Serializable) == 0)
                    return base.GetSerializableMembers(objectType);
                foreach (var f in Cloner.SerializedFields(objectType)) members.Add(f);
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                var t = p.PropertyType;
                var item = t.IsArray ? t.GetElementType() : t.IsGenericType ? t.GetGenericArguments()[0] : null;
                if (typeof(Object).IsAssignableFrom(t)) p.Converter = AssetReference.Instance;
                else if (item != null && typeof(Object).IsAssignableFrom(item)) p.ItemConverter = AssetReference.Instance;
                return p;
            }
        }

        // An engine object in asset JSON is written as its Resources path.
        private sealed class AssetReference : JsonConverter
        {
            internal static readonly AssetReference Instance = new AssetReference();

            public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.Value is string path) return Resources.Load(path, objectType);
                reader.Skip();
                return null;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) =>
                writer.WriteValue(((Object)value)?.name);
        }
    }
}
