/*
 * Mutable set of device-dependent rendering settings filled by Device; ToString renders them as
 * four labeled lines for the log.
 */
using System;

namespace DRARITEC.Unity.Platform
{
	public class DeviceSettings
	{
		public DeviceSettings()
		{
		}
		
		public bool EnableAntialiasing { get; set; }
		public ShadowsType ShadowsType { get; set; }
		public string QualityProfile { get; set; }
		public int TargetFPS { get; set; }
		
		public override string ToString()
		{
			return "Enable antialiasing: " + EnableAntialiasing + Environment.NewLine
				+ "ShadowsType: " + ShadowsType + Environment.NewLine
				+ "QualityProfile: " + QualityProfile + Environment.NewLine
				+ "Target FPS: " + TargetFPS;
		}
	}
}
