// Stand-in for Master Audio's PersistentAudioSettings (DarkTonic.MasterAudio): the mute flags, kept in PlayerPrefs;
// the sound device and the playlist read them (a muted one starts nothing audible) and each change is logged.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public static class PersistentAudioSettings
    {
        private const string MixerMutedKey = "MasterAudio_MixerMuted";
        private const string MusicMutedKey = "MasterAudio_MusicMuted";

        /// <summary>Null while never set.</summary>
        public static bool? MixerMuted
        {
            get => Get(MixerMutedKey);
            set => Set(MixerMutedKey, value);
        }

        public static bool? MusicMuted
        {
            get => Get(MusicMutedKey);
            set => Set(MusicMutedKey, value);
        }

        private static bool? Get(string key) => PlayerPrefs.HasKey(key) ? PlayerPrefs.GetInt(key) != 0 : (bool?)null;

        private static void Set(string key, bool? value)
        {
            Debug.Log("[MasterAudio stand-in] " + key + " = " + value);
            if (value.HasValue) PlayerPrefs.SetInt(key, value.Value ? 1 : 0);
            else PlayerPrefs.DeleteKey(key);
        }
    }
}
