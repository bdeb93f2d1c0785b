using System.Collections.Generic;
using DRARITEC.Flurry;
using UnityEngine;

namespace DRARITEC.Statistics
{
    /// <summary>
    /// Sends events to the analytics service and keeps the counters that some events report,
    /// saved in PlayerPrefs.
    /// </summary>
    public static class StatsCollector
    {
        private const string ChestGainedKey = "StatsChestGained";
        private const string StickPastedKey = "StatsStickPasted";

        public static void LogEvent(string name, Dictionary<string, string> parameters = null)
        {
            FlurryAnalitycs.LogEvent(name, parameters);
        }

        public static void EndTimedEvent(string name, Dictionary<string, string> parameters)
        {
            FlurryAnalitycs.EndTimedEvent(name, parameters);
        }

        public static void SaveChestGained()
        {
            Increment(ChestGainedKey);
        }

        public static void SaveStickPasted()
        {
            Increment(StickPastedKey);
        }

        public static string GetChestGained()
        {
            return PlayerPrefs.GetInt(ChestGainedKey, 0).ToString();
        }

        /// <summary>
        /// The number of stickers pasted into the album.
        /// </summary>
        public static string GetStickOpened()
        {
            return PlayerPrefs.GetInt(StickPastedKey, 0).ToString();
        }

        private static void Increment(string key)
        {
            PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key, 0) + 1);
            PlayerPrefs.Save();
        }
    }
}
