// Engine stand-in: UnityEngine.Time, advanced by the player loop by a fixed 1/30 s a frame.
namespace UnityEngine
{
    /// <summary>
    /// realtimeSinceStartup returns unscaledTime and smoothDeltaTime returns deltaTime, unlike
    /// Unity, which reads the real clock and smooths.
    /// </summary>
    public static class Time
    {
        internal const float FrameStep = 1f / 30f;

        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float realtimeSinceStartup => unscaledTime;
        public static float smoothDeltaTime => deltaTime;
        public static float fixedTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = fixedTime = 0f;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
            frameCount = 0;
        }
    }
}
