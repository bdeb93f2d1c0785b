/*
 * Serializes objects to JSON and back with Json.NET, building fresh settings on every call from
 * the given type name handling and optional resolver.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace DRARITEC
{
    /// <summary>
    /// Json.NET with the type name handling and contract resolver given per call.
    /// </summary>
    public static class JsonUtils
    {
        public static T GetObjectFromJson<T>(string json, TypeNameHandling typeNameHandling = TypeNameHandling.None, IContractResolver contractResolver = null)
        {
            return JsonConvert.DeserializeObject<T>(json, GetSettings(typeNameHandling, contractResolver));
        }

        /// <summary>
        /// With the default None, no $type properties are written, so the output carries no .NET
        /// type names.
        /// </summary>
        public static string GetJsonString(object obj, TypeNameHandling typeNameHandling = TypeNameHandling.None, IContractResolver contractResolver = null)
        {
            return JsonConvert.SerializeObject(obj, GetSettings(typeNameHandling, contractResolver));
        }

        /// <summary>
        /// A null resolver leaves Json.NET's default resolver in place; every other setting stays
        /// at its default.
        /// </summary>
        private static JsonSerializerSettings GetSettings(TypeNameHandling typeNameHandling, IContractResolver contractResolver)
        {
            var settings = new JsonSerializerSettings { TypeNameHandling = typeNameHandling };
            if (contractResolver != null)
            {
                settings.ContractResolver = contractResolver;
            }
            return settings;
        }
    }
}
