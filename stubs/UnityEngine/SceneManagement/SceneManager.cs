// Engine stand-in: UnityEngine.SceneManagement, scenes are built by the host's registered builders.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();
        private static Scene _active;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        internal static void Reset()
        {
            Builders.Clear();
            _active = default;
            sceneLoaded = null;
        }

        public static Scene GetActiveScene() => _active;

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadSceneAsync(sceneName, mode);

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!Builders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            return new AsyncOperation(() => Load(sceneName, mode)) { SceneActivation = true };
        }

        // Runs at the start of the next frame: clears the old scene, builds the new one, then wakes what was built.
        internal static void Load(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                Engine.ClearScene();
                _active = new Scene { name = sceneName };
            }
            Engine.Deferred++;
            try { Builders[sceneName](); }
            finally { Engine.Deferred--; }
            Engine.RefreshAll();
            sceneLoaded?.Invoke(new Scene { name = sceneName }, mode);
        }
    }
}
