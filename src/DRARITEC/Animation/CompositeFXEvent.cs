/*
 * An animation event that starts a named effect from an FXContainer at mount points and stops it
 * through the IAnimationEvent calls. Mount point 0 lives in its own field and the others in an
 * array sized to the container's count for that effect. Play copies slot 0 into the array before
 * handing all the points over.
 */
using System;
using DRARITEC.Audio;
using UnityDI;
using UnityEngine;
using UnityDI.SceneObjectBinding;
using DRARITEC.Unity.ObjectPool;

namespace DRARITEC.Animation
{
    [Serializable]
    public class CompositeFXEvent : IAnimationEvent
    {
        [SerializeField]
        private string _subStateName = string.Empty;
        [SerializeField]
        private float _timeToPlay = 1f;
        /// <summary>
        /// A negative value means BaseAnimationController registers no timed stop.
        /// </summary>
        [SerializeField]
        private float _timeToStop = -1f;
        [SerializeField]
        public bool _stayOnScene = false;
        [SerializeField]
        private string _animationName = string.Empty;
        [SerializeField]
        private string _fxName = string.Empty;
        [SerializeField]
        private GameObject _mountPoint;
        [SerializeField]
        private GameObject[] _mountPoints = new GameObject[1];

        private bool _playing;

        public FXContainer FXContainer;

        public string SubStateName { get { return _subStateName; } set { _subStateName = value; } }
        public float TimeToPlay { get { return _timeToPlay; } set { _timeToPlay = value; } }
        public float TimeToStop { get { return _timeToStop; } set { _timeToStop = value; } }
        public bool StayOnScene { get { return _stayOnScene; } set { _stayOnScene = value; } }
        public string AnimationName { get { return _animationName; } set { _animationName = value; } }
        public string FXName { get { return _fxName; } set { _fxName = value; } }
        public GameObject MountPoint { get { return _mountPoint; } set { _mountPoint = value; } }
        /// <summary>
        /// Falls back to 1 when no container is set, so only slot 0 counts.
        /// </summary>
        public int MountPointsCount { get { return FXContainer != null ? FXContainer.GetMountPointsCount(_fxName) : 1; } }
        public GameObject GetMountPoint(int idx)
        {
            if (idx == 0)
            {
                return _mountPoint;
            }
            else
            {
                // Resizes lazily to the container's current count and keeps existing entries; e.g.
                // a count of 3 grows a length-1 array to 3.
                if (_mountPoints.Length != MountPointsCount)
                {
                    Array.Resize(ref _mountPoints, MountPointsCount);
                }
                return _mountPoints[idx];
            }
        }
        public void SetMountPoint(int idx, GameObject obj)
        {
            if (idx == 0)
            {
                _mountPoint = obj;
            }
            else
            {
                if (_mountPoints.Length != MountPointsCount)
                {
                    Array.Resize(ref _mountPoints, MountPointsCount);
                }
                _mountPoints[idx] = obj;
            }
        }

        public void Enter()
        {

        }

        public void Play()
        {
            // Overwrites array slot 0 with the single-field mount point, so the container receives
            // every point in one sequence.
            _mountPoints[0] = _mountPoint;
            FXContainer.Play(_fxName, _mountPoints);
            _playing = true;
        }

        public void Stop()
        {
            // With StayOnScene the effect keeps running. _playing skips the stop for an effect
            // this event never started.
            if (_playing && !_stayOnScene)
            {
                FXContainer.Stop(_fxName);
                _playing = false;
            }
        }

        public void Leave()
        {
            Stop();
        }
    }
}
