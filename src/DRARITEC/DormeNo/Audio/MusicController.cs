/*
 * Keeps a MasterAudio playlist controller alive across scenes and switches playlists when the
 * injected UI controller raises OnPlaylistSwitched. It also fades the playlist volume relative to
 * the volume read at Start. FadeIn and FadeToVolume scale from that stored volume, which is 0
 * until Start runs.
 */
using DarkTonic.MasterAudio;
using DRARITEC.UI;
using UnityDI;
using UnityEngine;
using UnityDI.SceneObjectBinding;

namespace DRARITEC.DormeNo.Audio
{
    public class MusicController : SceneObject
    {
        [SerializeField] private PlaylistController _playlistController;

        private float _playlistDefaultVolume;

        [Dependency] public BaseUiController UiController { get; private set; }

        public void Start()
        {
            DontDestroyOnLoad(_playlistController);
            UiController.OnPlaylistSwitched += PlaylistSwitched;
            _playlistDefaultVolume = _playlistController._playlistVolume;
        }

        void PlaylistSwitched(string playlist)
        {
            MediaPlayerCtrl movie = FindObjectOfType<MediaPlayerCtrl>();
            if (movie != null)
            {
                // While a video player exists but is not ready, playlist switches are ignored. A
                // finished video's parent object is hidden before switching.
                if (movie.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.NOT_READY) return;
                if (movie.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.END) movie.transform.parent.gameObject.SetActive(false);
            }

            // Requesting the playlist that is already running does not restart it.
            if (_playlistController != null && _playlistController.PlaylistName != playlist)
            {
                _playlistController.StartPlaylist(playlist);
            }
        }


        public void FadeOut()
        {
            _playlistController.FadeToVolume(0, 1f);
        }

        public void FadeIn()
        {
            _playlistController.FadeToVolume(_playlistDefaultVolume, 1f);
        }

        public void OnDestroy()
        {
            UiController.OnPlaylistSwitched -= PlaylistSwitched;
        }

        public void FadeToVolume(float volume)
        {
            // The argument is a fraction of the default. For example, 0.5 with a default of 0.8
            // fades to 0.4 over one second.
            _playlistController.FadeToVolume(_playlistDefaultVolume * volume, 1f);
        }

        
    }
}
