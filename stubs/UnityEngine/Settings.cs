// Engine stand-in: device and quality settings, layers, gizmos and movies as plain values.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class QualitySettings
    {
        private static int _level = 2;

        /// <summary>
        /// Unity takes its quality levels from the project settings; three fixed names stand in
        /// here.
        /// </summary>
        public static string[] names { get; } = { "Low", "Medium", "High" };
        public static int antiAliasing { get; set; }
        public static int GetQualityLevel() => _level;
        public static void SetQualityLevel(int index) => SetQualityLevel(index, true);
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) => _level = Mathf.Clamp(index, 0, names.Length - 1);
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Every value in this class is fixed; Unity reports the device the game actually runs on.
        /// </summary>
        public static string deviceModel => "StandIn Device";
        public static string deviceName => "StandIn";
        public static DeviceType deviceType => DeviceType.Handheld;
        public static string operatingSystem => "Android OS 8.0.0 / API-26";
        public static int processorCount => 4;
        public static string processorType => "ARMv7";
        public static int systemMemorySize => 2048;
        public static int graphicsDeviceID => 0;
        public static string graphicsDeviceName => "StandIn GPU";
        public static Rendering.GraphicsDeviceType graphicsDeviceType => Rendering.GraphicsDeviceType.OpenGLES3;
        public static string graphicsDeviceVendor => "StandIn";
        public static int graphicsDeviceVendorID => 0;
        public static string graphicsDeviceVersion => "OpenGL ES 3.0";
        public static int graphicsShaderLevel => 35;
        public static int maxTextureSize => 4096;
        public static NPOTSupport npotSupport => NPOTSupport.Full;
        public static int supportedRenderTargetCount => 4;
        public static bool supports3DTextures => true;
        public static bool supportsAccelerometer => true;
        public static bool supportsComputeShaders => false;
        public static bool supportsGyroscope => false;
        public static bool supportsImageEffects => true;
        public static bool supportsInstancing => false;
        public static bool supportsLocationService => false;
        public static bool supportsRenderTextures => true;
        public static bool supportsShadows => true;
        public static bool supportsStencil => true;
        public static bool supportsVibration => true;
        public static bool SupportsRenderTextureFormat(RenderTextureFormat format) => true;
    }

    public struct LayerMask
    {
        private static readonly List<string> _names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

        // Project layers are not known here: a new name gets the next free user layer.
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            int i = _names.IndexOf(layerName);
            if (i >= 0) return i;
            if (_names.Count >= 32) return -1;
            // Unity returns -1 for a name that is not defined instead of adding it.
            _names.Add(layerName);
            return _names.Count - 1;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames)
            {
                int l = NameToLayer(n);
                if (l >= 0) mask |= 1 << l;
            }
            return mask;
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public static class Handheld
    {
        /// <summary>
        /// Only logs the path; Unity plays the movie full screen on the device.
        /// </summary>
        public static void PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode) =>
            Debug.Log("Handheld.PlayFullScreenMovie: " + path);
    }
}

namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType { OpenGLES2 = 8, OpenGLES3 = 11, Null = 4 }
}
