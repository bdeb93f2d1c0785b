using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace UnityUi.Localization
{
    /// <summary>
    /// Texts by key for the device language. The table is JSON, one object of key -> text per
    /// language name (SystemLanguage, e.g. {"English": {"KEY": "Text"}, "Russian": {...}}); a
    /// language missing from it falls back to English. It is read from
    /// persistentDataPath/Localization/Localization.txt (written by UpdateLocalizationFile), else
    /// from the Resources TextAsset "Localization/Localization".
    /// </summary>
    public static class Localization
    {
        private const string FileName = "/Localization/Localization.txt";
        private const string ResourcePath = "Localization/Localization";
        private const string DefaultLanguage = "English";

        private static Dictionary<string, string> _table;
        private static string _loadedFrom;

        /// <summary>
        /// An unknown key gives the key itself.
        /// </summary>
        public static string Get(string key)
        {
            string text;
            return key != null && GetTable().TryGetValue(key, out text) ? text : key;
        }

        /// <summary>
        /// Stores a downloaded table; later lookups use it.
        /// </summary>
        public static void UpdateLocalizationFile(byte[] data)
        {
            var path = Application.persistentDataPath + FileName;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, data);
            _table = null;
        }

        private static Dictionary<string, string> GetTable()
        {
            var path = Application.persistentDataPath + FileName;
            var source = path + "|" + Application.systemLanguage;
            if (_table == null || _loadedFrom != source)
            {
                _loadedFrom = source;
                _table = Load(path);
            }
            return _table;
        }

        private static Dictionary<string, string> Load(string path)
        {
            string json = null;
            if (File.Exists(path))
            {
                json = File.ReadAllText(path);
            }
            else
            {
                var asset = Resources.Load<TextAsset>(ResourcePath);
                if (asset != null)
                {
                    json = asset.text;
                }
            }
            var languages = json == null ? null : JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(json);
            Dictionary<string, string> table;
            if (languages != null && (languages.TryGetValue(Application.systemLanguage.ToString(), out table) || languages.TryGetValue(DefaultLanguage, out table)))
            {
                return table;
            }
            return new Dictionary<string, string>();
        }
    }
}
