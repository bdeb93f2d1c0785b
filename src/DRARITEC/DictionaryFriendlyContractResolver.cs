using System;
using System.Collections;
using System.Linq;
using Newtonsoft.Json.Serialization;

namespace DRARITEC
{
    /// <summary>
    /// Writes dictionaries as arrays of Key/Value pairs, so keys of any type survive a round trip.
    /// </summary>
    public class DictionaryFriendlyContractResolver : DefaultContractResolver
    {
        protected override JsonContract CreateContract(Type objectType)
        {
            if (typeof(IDictionary).IsAssignableFrom(objectType) || objectType.GetInterfaces().Any(i =>
                    i.IsGenericType && i.GetGenericTypeDefinition() == typeof(System.Collections.Generic.IDictionary<,>)))
            {
                return CreateArrayContract(objectType);
            }
            return base.CreateContract(objectType);
        }
    }
}
