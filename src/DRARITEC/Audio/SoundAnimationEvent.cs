/*
 * Plays and stops one Sound from animation-event hooks, attached to the target object's transform
 * and optionally faded through VolumeController. Play starts the sound only if no variation of its
 * group is already playing, and Stop acts only while one is. With IsSmooth set, both go through
 * VolumeController's single shared toggle, so each fade-in has to be matched by exactly one
 * fade-out call to keep that toggle in step.
 */
using DRARITEC.DormeNo.Audio;
using DRARITEC.Animation;
using UnityEngine;

namespace DRARITEC.Audio
{
    public class SoundAnimationEvent : IAnimationEvent
    {

        /// <summary>
        /// When true, Play and Stop use VolumeController fades lasting _smooth seconds instead of
        /// starting and stopping abruptly.
        /// </summary>
        [SerializeField] private bool _isSmooth;
        
        [SerializeField] private float _smooth;

        /// <summary>
        /// Must be assigned before Play, Stop or Leave run, since each reads its transform.
        /// </summary>
        [SerializeField] private GameObject _targetGameObject;

        [SerializeField] private string _subStateName = string.Empty;
        [SerializeField] private Sound _sound = Sound.None;
        [SerializeField] private float _timeToPlay = 1f;
        [SerializeField] private float _timeToStop = -1f;

        [SerializeField] private string _animationName = string.Empty;

        // True from this event's smooth fade-in until its fade-out, so the shared toggle in
        // VolumeController is flipped back once per fade-in.
        private bool _fadedIn;

        public string SubStateName
        {
            get { return _subStateName; }
            set { _subStateName = value; }
        }

        public Sound Sound
        {
            get { return _sound; }
            set { _sound = value; }
        }

        public float TimeToPlay 
        {
            get { return _timeToPlay; }
            set { _timeToPlay = value; }
        }
        public float TimeToStop
        {
            get { return _timeToStop; }
            set { _timeToStop = value; }
        }

        public bool IsSmooth
        {
            get { return _isSmooth; }
            set { _isSmooth = value; }
        }

        public float Smooth
        {
            get { return _smooth; }
            set { _smooth = value; }
        }

        public string AnimationName
        {
            get { return _animationName; }
            set { _animationName = value; }
        }

        public GameObject TargetGameObject
        {
            get { return _targetGameObject; }
            set
            {
                _targetGameObject = value;
            }
        }

        public void Enter()
        {
        }

        public void Play()
        {
            // IsPlaying checks every variation of the group, not only those on TargetGameObject,
            // so another object playing the same Sound also blocks this call.
            if (_sound.IsPlaying())
            {
                return;
            }
            if (IsSmooth)
            {
                // With the shared toggle off, this zeroes the group volume and fades it to full
                // over Smooth seconds as the sound starts.
                VolumeController.Instance.ChangeSoundVolume(_sound.ToString(), Smooth, null);
                _fadedIn = true;
            }
            _sound.Play(TargetGameObject.transform);
        }

        public void Stop()
        {
            if (_sound.IsPlaying() == false)
            {
                return;
            }
            if (IsSmooth)
            {
                _fadedIn = false;
                // The fade-out's callback stops the sound only once the volume has reached zero.
                VolumeController.Instance.ChangeSoundVolume(_sound.ToString(), Smooth, () => _sound.Stop(TargetGameObject.transform));
            }
            else
            {
                _sound.Stop(TargetGameObject.transform);
            }
        }

        /// <summary>
        /// Unlike Stop this runs even when nothing plays; the shared fade toggle is flipped back only
        /// while this event's fade-in is unmatched, also when the sound has already ended.
        /// </summary>
        public void Leave()
        {
            if (_fadedIn)
            {
                _fadedIn = false;
                VolumeController.Instance.ChangeSoundVolume(_sound.ToString(), Smooth, () => _sound.Stop(TargetGameObject.transform));
            }
            else
            {
                _sound.Stop(TargetGameObject.transform);
            }
        }
    }
}
