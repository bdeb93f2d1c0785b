/*
 * On Awake, logs build, device and system information, then applies Device.Instance settings to
 * Unity's quality level and target frame rate. The first access to Device.Instance triggers its
 * static construction, so detection and the database lookup run here unless something touched
 * Device earlier. The dumps run before the settings are applied, so logged system values reflect
 * the state before the quality level changes.
 */
using System;
using DRARITEC;
using System.Text;
using UnityEngine;

namespace DRARITEC.Unity.Platform
{
	public class PlatformInitializer : MonoBehaviour
	{
		public void Awake()
		{
			DumpBuildInfo();
			DumpDeviceInfo();
			DumpSystemInfo();
			ApplyDeviceSettings();
		}

		private void ApplyDeviceSettings()
		{
			var settings = Device.Instance.Settings;
			Debug.Log("Device settings: " + settings);
			// IndexOf yields -1 when the profile name is not among the configured quality levels,
			// and that value is passed on as is.
			var qualityIndex = Array.IndexOf(QualitySettings.names, settings.QualityProfile);
			Debug.Log("Quality level: " + qualityIndex);
			QualitySettings.SetQualityLevel(qualityIndex);
			// This is 60 from detection unless a device database row supplies another TargetFPS.
			Application.targetFrameRate = settings.TargetFPS;
		}

		private static void DumpBuildInfo()
		{
			// Build info comes from BuildUtils; the log prefix gives it a header line.
			Debug.Log("Build information:\n" + BuildUtils.BuildInfo.AsString(true));
		}

		private void DumpDeviceInfo()
		{
			var sb = new StringBuilder();
			sb.AppendLine("Device information:");
			sb.AppendLine("ModelName = " + Device.Instance.ModelName);
			sb.AppendLine("OS = " + Device.Instance.OS);
			// AppendFormat has no line terminator of its own, so the explicit "\n" keeps the next
			// entry on its own line.
			sb.AppendFormat("ScreenResolution = {0}x{1}, {2} dpi\n", Screen.width, Screen.height, Screen.dpi);
			sb.AppendLine("EnableAntialiasing = " + Device.Instance.Settings.EnableAntialiasing);
			sb.AppendLine("ShadowsType = " + Device.Instance.Settings.ShadowsType);
			sb.AppendLine("QualityProfile = " + Device.Instance.Settings.QualityProfile);
			sb.AppendLine("Target FPS = " + Device.Instance.Settings.TargetFPS);
			// Debug.Log receives the StringBuilder and logs its string form.
			Debug.Log(sb);
		}
		
		private static void DumpSystemInfo()
		{
			var sb = new StringBuilder();
			sb.AppendLine("System information:");
			sb.AppendLine("deviceModel = " + SystemInfo.deviceModel);
			sb.AppendLine("deviceName = " + SystemInfo.deviceName);
			sb.AppendLine("deviceType = " + SystemInfo.deviceType);
			sb.AppendLine("graphicsDeviceID = " + SystemInfo.graphicsDeviceID);
			sb.AppendLine("graphicsDeviceName = " + SystemInfo.graphicsDeviceName);
			sb.AppendLine("graphicsDeviceVendor = " + SystemInfo.graphicsDeviceVendor);
			sb.AppendLine("graphicsDeviceVendorID = " + SystemInfo.graphicsDeviceVendorID);
			sb.AppendLine("graphicsDeviceVersion = " + SystemInfo.graphicsDeviceVersion);
			sb.AppendLine("graphicsDeviceVersion = " + SystemInfo.graphicsDeviceVersion);
			sb.AppendLine("graphicsShaderLevel = " + SystemInfo.graphicsShaderLevel);
			sb.AppendLine("maxTextureSize = " + SystemInfo.maxTextureSize);
			sb.AppendLine("npotSupport = " + SystemInfo.npotSupport);
			sb.AppendLine("operatingSystem = " + SystemInfo.operatingSystem);
			sb.AppendLine("processorCount = " + SystemInfo.processorCount);
			sb.AppendLine("processorType = " + SystemInfo.processorType);
			Debug.Log(sb);
			// A fresh builder starts a second log message, so the system dump is split into two
			// entries.
			sb = new StringBuilder();
			sb.AppendLine("supportedRenderTargetCount = " + SystemInfo.supportedRenderTargetCount);
			sb.AppendLine("supports3DTextures = " + SystemInfo.supports3DTextures);
			sb.AppendLine("supportsAccelerometer = " + SystemInfo.supportsAccelerometer);
			sb.AppendLine("supportsComputeShaders = " + SystemInfo.supportsComputeShaders);
			sb.AppendLine("supportsGyroscope = " + SystemInfo.supportsGyroscope);
			sb.AppendLine("supportsImageEffects = " + SystemInfo.supportsImageEffects);
			sb.AppendLine("supportsInstancing = " + SystemInfo.supportsInstancing);
			sb.AppendLine("supportsLocationService = " + SystemInfo.supportsLocationService);
			sb.AppendLine("supportsRenderTextures = " + SystemInfo.supportsRenderTextures);
			sb.AppendLine("supportsShadows = " + SystemInfo.supportsShadows);
			sb.AppendLine("supportsStencil = " + SystemInfo.supportsStencil);
			sb.AppendLine("supportsVibration = " + SystemInfo.supportsVibration);
			sb.AppendLine("systemMemorySize = " + SystemInfo.systemMemorySize);
			sb.Append("SupportsRenderTextureFormat = ");
			// Walks every RenderTextureFormat value and lists those the device supports, each
			// followed by ", ", so the list ends with a separator.
			foreach (var format in Enum.GetValues(typeof(RenderTextureFormat)))
			{
				if (SystemInfo.SupportsRenderTextureFormat((RenderTextureFormat)format))
				{
					sb.Append(format + ", ");
				}
			}
			Debug.Log(sb);
		}
	}
}
