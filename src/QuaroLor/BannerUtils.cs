/*
 * Tracks whether the game is on its first launch with one PlayerPrefs integer.
 */
using System;
using UnityEngine;

namespace QuaroLor
{
    public static class BannerUtils
    {
        private const string GameEverLaunchedKey = "_Banner_afasfsdjfgsk_first_run";

        public static void GameHaveBeenStarted()
        {
            // Writes 0 when the key is absent and 1 once it exists, so the first launch stores 0
            // and the second launch switches it to 1.
            var value = Convert.ToInt32( PlayerPrefs.HasKey( GameEverLaunchedKey ) );
            PlayerPrefs.SetInt( GameEverLaunchedKey, value );
        }

        public static bool IsFirstRunGame()
        {
            // A missing key also reads as 0, so this stays true before and during the whole first
            // launch.
            return PlayerPrefs.GetInt( GameEverLaunchedKey ) == 0;
        }
    }
}
