// Engine stand-in: EngineHost, the stand-in-only entry through which the host and the tests drive the engine.
using System;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        private static string _root;
        private static string _dataFolder;

        // The checkout: env GAME_ROOT, else the first folder up from the program that holds src/Game.csproj.
        internal static string Root
        {
            get
            {
                if (_root != null) return _root;
                var env = Environment.GetEnvironmentVariable("GAME_ROOT");
                if (!string.IsNullOrEmpty(env)) return _root = env;
                for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                    if (File.Exists(Path.Combine(d.FullName, "src", "Game.csproj"))) return _root = d.FullName;
                return _root = Directory.GetCurrentDirectory();
            }
        }

        public static string DataFolder
        {
            get
            {
                if (_dataFolder != null) return _dataFolder;
                var env = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                return _dataFolder = string.IsNullOrEmpty(env) ? Path.Combine(Root, "data") : env;
            }
            set => _dataFolder = value;
        }

        public static int FrameCount => Time.frameCount;
        public static bool HasQuit { get; private set; }

        public static void Reset()
        {
            Engine.Reset();
            Invoker.Reset();
            Time.Reset();
            Random.Reset();
            Shader.Reset();
            SceneManager.Reset();
            Resources.Reset();
            AssetBundle.Reset();
            AndroidJavaObject.Reset();
            Application.ResetEvents();
            PlayerPrefs.Load();
            HasQuit = false;
        }

        public static void RegisterScene(string name, Action build) => SceneManager.Builders[name] = build;

        public static GameObject BuildPrefab(string name, Action<GameObject> build)
        {
            bool was = Engine.BuildingTemplate;
            Engine.BuildingTemplate = true;
            try
            {
                var go = new GameObject(name);
                build?.Invoke(go);
                return go;
            }
            finally { Engine.BuildingTemplate = was; }
        }

        public static void RegisterPrefab(string resourcesPath, GameObject template) => Resources.Register(resourcesPath, template);

        public static void RegisterAssetBundle(string fileName, params Object[] assets) => AssetBundle.Register(fileName, assets);

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n && !HasQuit; i++)
            {
                Engine.Frame();
                if (Engine.QuitRequested) Quit();
            }
        }

        public static void RunSeconds(float seconds) => RunFrames((int)Math.Ceiling(seconds / Time.FrameStep - 1e-3));

        public static void Quit()
        {
            if (HasQuit) return;
            Broadcast("OnApplicationQuit", null);
            PlayerPrefs.Save();
            HasQuit = true;
        }

        public static void Pause(bool paused)
        {
            Broadcast("OnApplicationPause", paused);
            Broadcast("OnApplicationFocus", !paused);
        }

        private static void Broadcast(string message, object arg)
        {
            foreach (var c in Engine.Live()) if (c is MonoBehaviour) Messages.Send(c, message, arg);
        }
    }
}
