/*
 * When the loading interface wakes, it replaces the full-screen player's current video with a logo
 * video chosen by the device's system language.
 */
using Generic;
using UnityDI;

namespace DRARITEC.UI {
    public class LoadingInterface : Interface {
        [Dependency]
        public MediaPlayerFullScreenCtrl mediaPlayerFullScreen { get; set; }

        public LoadingInterface() {
        }

        public override void Awake() {
            base.Awake();
            MediaPlayerCtrl mediaPlayerCtrl = this.mediaPlayerFullScreen.m_objVideo.GetComponent<MediaPlayerCtrl>();
            mediaPlayerCtrl.Stop();
            mediaPlayerCtrl.UnLoad();
            UnityEngine.Debug.Log("[LoadingInterface]: sys lang " + UnityEngine.Application.systemLanguage);
            // A Russian system language picks the file ending ru.mp4, and every other language,
            // for example German, picks the one ending eng.mp4.
            var localVideo = "i-ralnetor_logo_" + (UnityEngine.Application.systemLanguage == UnityEngine.SystemLanguage.Russian ? "ru.mp4" : "eng.mp4");
            UnityEngine.Debug.Log("[LoadingInterface]: local video " + localVideo);
            mediaPlayerCtrl.Load(localVideo);
        }
    }
}
