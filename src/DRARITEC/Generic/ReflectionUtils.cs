using System;
using System.Collections.Generic;
using System.Globalization;

namespace DRARITEC.Generic
{
    public static class ReflectionUtils
    {
        /// <summary>
        /// Sets each public property named by a key from its text value (enums by name); keys
        /// without a property and empty values are skipped.
        /// </summary>
        public static void InitObjectFromDictionary(object target, Dictionary<string, string> values)
        {
            foreach (var pair in values)
            {
                var property = target.GetType().GetProperty(pair.Key);
                if (property == null || !property.CanWrite || string.IsNullOrEmpty(pair.Value))
                {
                    continue;
                }
                var type = property.PropertyType;
                property.SetValue(target, type.IsEnum
                    ? Enum.Parse(type, pair.Value, true)
                    : Convert.ChangeType(pair.Value, type, CultureInfo.InvariantCulture));
            }
        }
    }
}
