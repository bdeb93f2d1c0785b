// Stand-in for Master Audio's PlaylistController (DarkTonic.MasterAudio): plays nothing, logs the playlist it starts
// (none while the music mute flag, PersistentAudioSettings.MusicMuted, is on) and each fade; keeps the playlist and its volume.
using System;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class PlaylistController : MonoBehaviour
    {
        public float _playlistVolume = 1f;

        private readonly VolumeFades _fades = new VolumeFades();

        /// <summary>The playlist last started (null before any).</summary>
        public string PlaylistName { get; private set; }

        public void StartPlaylist(string playlistName)
        {
            PlaylistName = playlistName;
            if (PersistentAudioSettings.MusicMuted != true) Debug.Log("[MasterAudio stand-in] playlist " + playlistName);
        }

        /// <summary>Fades _playlistVolume over unscaled engine time, then calls back.</summary>
        public void FadeToVolume(float targetVolume, float fadeTime, Action callback = null)
        {
            MasterAudio.Faded("playlist " + PlaylistName, targetVolume, fadeTime);
            _fades.Start(this, () => _playlistVolume, v => _playlistVolume = v, targetVolume, fadeTime, callback);
        }

        private void Update() => _fades.Tick();
    }
}
