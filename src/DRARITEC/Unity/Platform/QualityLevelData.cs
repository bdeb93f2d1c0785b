/*
 * ScriptableObject holding each Unity quality level's name and antialiasing sample count. Load
 * reads it from a Resources asset named by FileName; when the asset is absent it logs and returns
 * null. CreateFromQualitySettings builds it by switching through every level, recording each one,
 * and then restoring the level that was active.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DRARITEC.Unity.Platform
{
	public class QualityLevelData : ScriptableObject
	{
		public const string FileName = "QualityLevelData";
		public QualityLevel[] Levels;
		
		public static QualityLevelData Load()
		{
			var data = Resources.Load<QualityLevelData>(FileName);
			if (data == null)
			{
				Debug.Log("Can't load 'QualityLevelData' from resources.");
			}
			return data;
		}

		public static QualityLevelData CreateFromQualitySettings()
		{
			var levels = new List<QualityLevel>();
			var qualityLevel = QualitySettings.GetQualityLevel();
			for (int levelIndex = 0; levelIndex < QualitySettings.names.Length; levelIndex++)
			{
				// Passing true applies the level's expensive changes as well, so
				// QualitySettings.antiAliasing reflects this level when it is read next.
				QualitySettings.SetQualityLevel(levelIndex, true);
				Debug.Log("Dump quality settings: " + QualitySettings.names[levelIndex]);
				var level = new QualityLevel();
				level.InitFrimQualitySettings();
				levels.Add(level);
			}
			// Restores the level that was active before the loop.
			QualitySettings.SetQualityLevel(qualityLevel);
			var data = CreateInstance<QualityLevelData>();
			data.Levels = levels.ToArray();
			return data;
		}
		
		[Serializable]
		public class QualityLevel
		{
			public string Name;
			public int AntiAliasing;
			
			/// <summary>
			/// Reads whichever level is currently active, so the caller must switch levels first.
			/// </summary>
			public void InitFrimQualitySettings()
			{
				var qualityLevel = QualitySettings.GetQualityLevel();
				Name = QualitySettings.names[qualityLevel];
				AntiAliasing = QualitySettings.antiAliasing;
			}
		}
	}
}
