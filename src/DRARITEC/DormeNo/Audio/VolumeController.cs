/*
 * Provides a scene-wide access point, set in Start, for fading music and sound groups. Both volume
 * methods are toggles: one call lowers the volume or fades it in, and the next call restores it or
 * fades it out, so callers must alternate them.
 */
using System;
using DarkTonic.MasterAudio;
using UnityEngine;

namespace DRARITEC.DormeNo.Audio
{
    public class VolumeController : MonoBehaviour
    {
        public static VolumeController Instance;

        MusicController _musicController;
        bool _isVolumeMusicChange;
        /// <summary>
        /// One toggle serves every sound group, so a call for one group flips the state that
        /// another group's next call sees.
        /// </summary>
        bool _isVolumeSoundChange;

		void Start ()
		{
		    Instance = this;
            _musicController = FindObjectOfType<MusicController>();
		}

		public void ChandgeMusicVolume(float volume)
		{
		    if(_musicController)
		    {
		        if(!_isVolumeMusicChange)
		        {
		            _isVolumeMusicChange = true;
                    _musicController.FadeToVolume(volume);
                }
		        else
		        {
		            _isVolumeMusicChange = false;
		            _musicController.FadeIn();
		        }
		    }
		}

        public void ChangeSoundVolume(string sType,float smooth, Action callback)
        {
            if(!_isVolumeSoundChange)
            {
                // The group is silenced first so that the fade rises from zero to full over smooth
                // seconds.
                MasterAudio.SetGroupVolume(sType, 0f);
                _isVolumeSoundChange = true;
                MasterAudio.FadeSoundGroupToVolume(sType, 1f, smooth);
            }
            else
            {
                _isVolumeSoundChange = false;
                // The callback runs when the fade to zero completes. It is not passed on the
                // fade-in branch.
                MasterAudio.FadeSoundGroupToVolume(sType, 0f, smooth, callback);
            }
        }

        public void StopAllSound()
        {
            MasterAudio.StopEverything();
        }

        void OnDestroy()
		{
		    _isVolumeMusicChange = false;
		    if(_musicController)
		    {
		        _musicController.FadeIn();
		    }
        }
    }
}
