// Engine stand-in: UnityEngine.AssetBundle, bundles the host registered by file name (EngineHost.RegisterAssetBundle).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private static readonly Dictionary<string, Object[]> _registered = new Dictionary<string, Object[]>();
        private Object[] _assets;

        internal static void Reset() => _registered.Clear();
        internal static void Register(string fileName, Object[] assets) => _registered[fileName] = assets;

        public static AssetBundle LoadFromFile(string path)
        {
            var fileName = System.IO.Path.GetFileName(path.Replace('\\', '/'));
            if (!_registered.TryGetValue(fileName, out var assets))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            // Loading a file that is already loaded gives another bundle here; Unity returns null
            // for a duplicate load.
            return new AssetBundle { _assets = assets, name = fileName };
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            var request = new AssetBundleCreateRequest();
            request.Set(() => request.assetBundle = LoadFromFile(path));
            return request;
        }

        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
        public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));
        public Object LoadAsset(string name, Type type)
        {
            var shortName = System.IO.Path.GetFileNameWithoutExtension(name);
            return _assets?.FirstOrDefault(a => Alive(a) && type.IsInstanceOfType(a) &&
                string.Equals(a.name, shortName, StringComparison.OrdinalIgnoreCase));
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
        {
            var request = new AssetBundleRequest();
            request.Set(() => request.asset = LoadAsset(name, typeof(T)));
            return request;
        }

        /// <summary>
        /// The argument is ignored: assets already loaded from the bundle stay alive, where Unity
        /// given true destroys them too.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            _assets = null;
            _destroyed = true;
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }
}
