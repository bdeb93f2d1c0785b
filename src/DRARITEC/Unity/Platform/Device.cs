/*
 * Builds one process-wide Device in the static constructor, which runs on first use of the type.
 * It reads the model name, fixes OS to Android, fills DeviceSettings with detected values, and
 * then looks for a matching row in a semicolon-separated text resource whose first line is a
 * header. Detection runs first, so a matching row overwrites only the columns it lists.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DRARITEC.Generic;
using UnityEngine;

namespace DRARITEC.Unity.Platform
{
	public class Device
	{
		static Device()
		{
			Instance = new Device();
			// Settings must exist before Init because AutoDetectCapabilities writes into it.
			Instance.Settings = new DeviceSettings();
			Instance.Init();
		}

		public string ModelName { get; private set; }

		public OperatingSystem OS { get; private set; }

		public DeviceSettings Settings { get; private set; }
		
		private const string DefaultDeviceDatabasePath = "Config/Generated/DeviceDatabase";

		public static Device Instance { get; private set; }

		private void Init()
		{
			AutoDetectCapabilities();
			if (TryLoadFromDeviceDatabase())
			{
				Debug.Log("Loaded additional device information from device database");
			}
		}
		
		private void AutoDetectCapabilities()
		{
			ModelName = SystemInfo.deviceModel;
			OS = OperatingSystem.Android;
			Settings.EnableAntialiasing = ShouldEnableAntialiasing();
			if (SystemInfo.supportsRenderTextures && SystemInfo.supportsImageEffects)
			{
				Settings.ShadowsType = ShadowsType.Rendered;
			}
			else
			{
				Settings.ShadowsType = ShadowsType.MultiBlob;
			}
			Settings.TargetFPS = 60;
			SelectQualityProfile();
		}
		
		private void SelectQualityProfile()
		{
			// The first configured quality level is the fallback when no level with antialiasing
			// is chosen below.
			Settings.QualityProfile = QualitySettings.names[0];
			QualityLevelData quality = QualityLevelData.Load();
			// Load returns null when the asset is missing; the default profile is then kept.
			if (quality == null)
			{
				return;
			}
			foreach (var l in quality.Levels)
			{
				// The first level in asset order with nonzero AntiAliasing wins, and only when
				// antialiasing is enabled.
				if (Settings.EnableAntialiasing && l.AntiAliasing != 0)
				{
					Settings.QualityProfile = l.Name;
					break;
				}
			}
		}

		private bool ShouldEnableAntialiasing()
		{
			var should = false;
			return should;
		}

		private bool TryLoadFromDeviceDatabase()
		{
			var textAsset = Resources.Load(DefaultDeviceDatabasePath, typeof(TextAsset)) as TextAsset;
			if (textAsset == null)
			{
				Debug.LogWarning("Device database not loaded");
				return false;
			}

			using (var reader = new StringReader(textAsset.text))
			{
				// The first line is the header; a missing header yields an empty array, so
				// FindValue returns empty and the pattern becomes "^$".
				string line = reader.ReadLine();
				string[] headerWords = SplitAndTrimLine(line);

				while ((line = reader.ReadLine()) != null)
				{
					var words = SplitAndTrimLine(line);
					
					// Rows whose fields are all empty are skipped.
					if (Array.TrueForAll(words, string.IsNullOrEmpty))
					{
						continue;
					}

					// The ModelName cell is an anchored pattern matched case-insensitively, after
					// an exact case-insensitive compare; a cell "SM-G9.*" becomes "^SM-G9.*$".
					string modelNameRegex = "^" + FindValue("ModelName", headerWords, words) + "$";
					if (string.Compare(ModelName, modelNameRegex, true) == 0 || Regex.IsMatch(ModelName, modelNameRegex, RegexOptions.IgnoreCase))
					{
						var dictionary = new System.Collections.Generic.Dictionary<string, string>();
						// Cells beyond the header are ignored and missing cells are left out; a
						// repeated header name makes Dictionary.Add throw.
						for (int valueIndex = 0; valueIndex < headerWords.Length; valueIndex++)
						{
							if (valueIndex < words.Length)
							{
								dictionary.Add(headerWords[valueIndex], words[valueIndex]);
							}
						}

						ReflectionUtils.InitObjectFromDictionary(Settings, dictionary);
						// The first matching row wins; later rows are not read.
						return true;
					}
				}
			}
			return false;
		}
		
		private static string[] SplitAndTrimLine(string line)
		{
			// Splits on ';' and trims each field: " a ; b" gives ["a","b"]; a null or empty line
			// gives an empty array.
			return !string.IsNullOrEmpty(line) 
				? line.Split(';').Select(entry => entry.Trim()).ToArray()
				: new string[] { };
		}

		private static string FindValue(string key, string[] keys, string[] values)
		{
			int index = Array.IndexOf(keys, key);
			// A key missing from the header, or a row too short to reach its column, yields an
			// empty string.
			return (index >= 0) && (index < values.Length) ? values[index] : string.Empty;
		}
	}
}
