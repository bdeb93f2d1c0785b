// Engine stand-in: UnityEngine.Application (paths into the checkout and the data folder, log event, quit).
using System;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        internal static void RaiseLog(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);
        internal static void ResetEvents() => logMessageReceived = null;

        public static string dataPath => System.IO.Path.Combine(EngineHost.Root, "Assets");
        public static string streamingAssetsPath => System.IO.Path.Combine(dataPath, "StreamingAssets");
        public static string persistentDataPath => System.IO.Path.Combine(EngineHost.DataFolder, "persistent");
        public static string temporaryCachePath => System.IO.Path.Combine(EngineHost.DataFolder, "cache");

        public static bool isPlaying => true;
        /// <summary>
        /// Fixed values here; Unity reads the version, product name and identifier from the player
        /// settings.
        /// </summary>
        public static string version => "1.0";
        public static string productName => "Game";
        public static string bundleIdentifier => "com.example.game";
        /// <summary>
        /// Starts at 30 here; Unity's default is -1, the platform's own rate.
        /// </summary>
        public static int targetFrameRate { get; set; } = 30;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        public static NetworkReachability internetReachability =>
            string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_HOST_MAP"))
                ? NetworkReachability.NotReachable
                : NetworkReachability.ReachableViaLocalAreaNetwork;

        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);

        public static void Quit() => Engine.QuitRequested = true;
    }
}
