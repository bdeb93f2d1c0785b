/*
 * Reads the device's core count, graphics API and memory once, when injection completes. From
 * these it picks a quality level and records whether that level is the low one. It also serves
 * location effect prefabs from an asset bundle in streaming assets. The bundle is loaded on the
 * first request and reused by every later call.
 */
using DRARITEC.DormeNo.View;
using UnityDI;
using UnityEngine;
using UnityEngine.Rendering;

namespace DRARITEC.DormeNo
{
    public class QualityManager : IDependent
    {
        private const int MinimumNumOfCores = 2;

        private const GraphicsDeviceType NotSuppotedGraphics = GraphicsDeviceType.OpenGLES2;

        /// <summary>
        /// Compared with SystemInfo.systemMemorySize, which Unity reports in megabytes.
        /// </summary>
        private const int RAM = 1500;

        /// <summary>
        /// Indexes into the project's quality level list, so index 1 must be the reduced-detail
        /// entry and index 0 the normal one.
        /// </summary>
        private const int LowGraphicsLevelId = 1;
        private const int NormGraphicsLevelId = 0;

        private int _processorCount;
        private GraphicsDeviceType _graphicsType = GraphicsDeviceType.Null;
        private int _deviceRAM;
        private string[] _qualityNames;
        private const string FxBundleName = "fx_graphics.unity3d";
        private AssetBundle normalGraphics;

        public void OnInjected()
        {
            GetDeviceInfo();
            SetLowGraphicsQuality(_processorCount, _graphicsType, _deviceRAM);
        }

        public bool IsLowGraphicsQuality { get; private set; }

        private void GetDeviceInfo()
        {
            _processorCount = SystemInfo.processorCount;
            _graphicsType = SystemInfo.graphicsDeviceType;
            _deviceRAM = SystemInfo.systemMemorySize;
        }
        /// <summary>
        /// Any one condition is enough to select low quality. For example, 4 cores, Vulkan and 1400
        /// MB goes low because of memory alone. 6 cores, Vulkan and 3000 MB stays normal. The
        /// bounds are inclusive, so exactly 2 cores or 1500 MB counts as low.
        /// </summary>
        private void SetLowGraphicsQuality(int _processorCount, GraphicsDeviceType _graphics, int _deviceRAM)
        {
            if (_processorCount <= MinimumNumOfCores
                || _graphics == NotSuppotedGraphics
                || _deviceRAM <= RAM)
            {
                QualitySettings.SetQualityLevel(LowGraphicsLevelId);
                IsLowGraphicsQuality = true;
            }
            else
            {
                QualitySettings.SetQualityLevel(NormGraphicsLevelId);
                IsLowGraphicsQuality = false;
            }
        }

        public GameObject GetFxGameObjectByLocation(Locations _location)
        {
            // Kept in a field so the bundle file is opened only once for the life of this
            // instance.
            if (normalGraphics == null)
            {
                normalGraphics = AssetBundle.LoadFromFile(Application.streamingAssetsPath + "/AssetBundles/" + FxBundleName);
            }

            // Each location maps to the FX asset whose name is the matching enum text. The "as"
            // cast gives null if that asset is absent or is not a GameObject.
            if (_location == Locations.LOC_Cave2)
                return normalGraphics.LoadAsset(FxLocationNames.FX_Cave.ToString()) as GameObject;
            if (_location == Locations.LOC_Cliffs)
                return normalGraphics.LoadAsset(FxLocationNames.FX_Cliffs.ToString()) as GameObject;
            if (_location == Locations.LOC_Forest)
                return normalGraphics.LoadAsset(FxLocationNames.FX_Forest.ToString()) as GameObject;
            if (_location == Locations.LOC_Glade)
                return normalGraphics.LoadAsset(FxLocationNames.FX_Glade.ToString()) as GameObject;
            if (_location == Locations.LOC_Hills)
                return normalGraphics.LoadAsset(FxLocationNames.FX_Hills.ToString()) as GameObject;
            if (_location == Locations.LOC_Winter)
                return normalGraphics.LoadAsset(FxLocationNames.FX_Winter.ToString()) as GameObject;
            if (_location == Locations.LOC_Swamp)
                return normalGraphics.LoadAsset(FxLocationNames.FX_Swamp.ToString()) as GameObject;

            // Locations with no FX entry get null, so callers must handle a missing effect.
            return null;
        }
    }
}
