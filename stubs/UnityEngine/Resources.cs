// Engine stand-in: UnityEngine.Resources over Assets/Resources (text as TextAsset, JSON as ScriptableObject,
// host-registered prefabs, blank placeholders for art and sound).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly string[] TextExtensions = { ".txt", ".json", ".xml", ".bytes", ".csv", ".html", ".htm", ".yaml", ".fnt" };
        private static readonly Dictionary<string, Object> _registered = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<(string, Type), Object> _loaded = new Dictionary<(string, Type), Object>();
        private static Dictionary<string, List<string>> _files;

        internal static void Reset()
        {
            _registered.Clear();
            _loaded.Clear();
            _files = null;
        }

        internal static void Register(string path, Object asset) => _registered[path] = asset;

        private static string Folder => Path.Combine(Application.dataPath, "Resources");

        // resources path without extension (lower case, '/') -> files
        private static Dictionary<string, List<string>> Files
        {
            get
            {
                if (_files != null) return _files;
                _files = new Dictionary<string, List<string>>();
                if (Directory.Exists(Folder))
                    foreach (var f in Directory.GetFiles(Folder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                    {
                        if (f.EndsWith(".meta")) continue;
                        var rel = Path.GetRelativePath(Folder, f).Replace('\\', '/');
                        var key = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length).ToLowerInvariant();
                        if (!_files.TryGetValue(key, out var list)) _files[key] = list = new List<string>();
                        list.Add(f);
                    }
                return _files;
            }
        }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (_registered.TryGetValue(path, out var reg))
                return AsType(reg, systemTypeInstance);
            Files.TryGetValue(path.ToLowerInvariant(), out var files);
            foreach (var f in files ?? new List<string>())
            {
                var asset = FromFile(f, systemTypeInstance);
                if (asset != null) return asset;
            }
            // Unity returns null for a missing asset, but an art or sound type gets a blank,
            // cached placeholder here.
            return IsArt(systemTypeInstance) ? Placeholder(path, systemTypeInstance) : null;
        }

        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();

        public static Object[] LoadAll(string path, Type type)
        {
            var prefix = path.Trim('/').ToLowerInvariant();
            // Because a "/" is appended, a path naming one file matches nothing here, while
            // Unity's LoadAll returns that file's assets.
            prefix = prefix.Length == 0 ? "" : prefix + "/";
            var result = new List<Object>();
            foreach (var r in _registered.Where(r => r.Key.ToLowerInvariant().StartsWith(prefix)).OrderBy(r => r.Key, StringComparer.Ordinal))
                if (AsType(r.Value, type) is Object o) result.Add(o);
            foreach (var pair in Files.Where(p => p.Key.StartsWith(prefix)))
                foreach (var f in pair.Value)
                    if (FromFile(f, type) is Object o) result.Add(o);
            return result.ToArray();
        }

        /// <summary>
        /// Does nothing here; Unity frees the asset from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }

        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation(null);

        private static Object AsType(Object asset, Type type)
        {
            if (type.IsInstanceOfType(asset)) return asset;
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return null;
        }

        private static bool IsArt(Type type) =>
            type != typeof(Object) && !typeof(GameObject).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type) &&
            !typeof(ScriptableObject).IsAssignableFrom(type) && type != typeof(TextAsset) && !type.IsAbstract;

        private static Object Placeholder(string path, Type type)
        {
            var key = (path.ToLowerInvariant(), type);
            if (_loaded.TryGetValue(key, out var o)) return o;
            o = (Object)Activator.CreateInstance(type, true);
            o.name = Path.GetFileName(path);
            return _loaded[key] = o;
        }

        private static Object FromFile(string file, Type type)
        {
            var key = (file, type);
            if (_loaded.TryGetValue(key, out var cached)) return cached;
            var ext = Path.GetExtension(file).ToLowerInvariant();
            var name = Path.GetFileNameWithoutExtension(file);
            Object asset = null;
            bool text = TextExtensions.Contains(ext);
            if (text && type.IsAssignableFrom(typeof(TextAsset)))
                asset = new TextAsset(File.ReadAllBytes(file)) { name = name };
            else if (ext == ".json" && typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
                asset = ScriptableObject.FromJson(type, File.ReadAllText(file));
            else if (!text && IsArt(type))
                asset = Placeholder(Path.GetRelativePath(Folder, file), type);
            if (asset == null) return null;
            asset.name = name;
            return _loaded[key] = asset;
        }
    }
}
