/*
 * Drives DOTween scale and path-movement tweens on this object's transform, and can start them on
 * its own. Start records the resting scale and world position, and Scale, ReScale and ReMove later
 * use these as their reference, so they rely on Start having run. A non-negative start delay
 * launches the path move and the looping pulse automatically. MoveCompleted is raised when the
 * path sequence finishes.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
 using UnityEngine.UI;

namespace DRARITEC.DormeNo.Minigames
{
    public class SimpleAnimation : MonoBehaviour {

        /// <summary>
        /// Multiplier for the scale tweens; ScaleWithReverse also shrinks to its reciprocal.
        /// </summary>
        [SerializeField] private float _scaleSize;
        [SerializeField] private float _scaleDuration;
        [SerializeField] private float _reverseScaleDuration;
        [SerializeField] private float _loopScaleDuration;
        [SerializeField] private float _scaleOnStartDelay;
        [SerializeField] private Image _fadeImage;
        [SerializeField] private float _fadeDuration;
        [SerializeField] private int _reverseAfterFade;
        [SerializeField] private GameObject[] _movePath;
        [SerializeField] private float _moveDuration;
        [SerializeField] private float _moveOnStartDelay;

        private Vector3 _startScale;
        private Vector3 _startMove;
        public event Action MoveCompleted;

        public void Start()
        {
            _startScale = transform.localScale;
            _startMove = transform.position;
            // A negative delay turns off the automatic move, and zero starts it at once, since
            // Move only adds an interval for positive delays.
            if (_moveOnStartDelay >= 0)
            {
                Move(_moveOnStartDelay);
            }

            // The pulse follows the same rule, and a coroutine does the waiting before the
            // sequence is built.
            if (_scaleOnStartDelay >= 0)
            {
                StartCoroutine(StartScaleWithDelay());
            }
        }

        public void Scale()
        {
            transform.DOScale(_startScale * _scaleSize, _scaleDuration);
        }

        public void ReScale()
        {
            transform.DOScale(_startScale, _scaleDuration);
        }

        /// <summary>
        /// Scales to Vector3.one times _scaleSize, holds, then scales to the reciprocal: with
        /// _scaleSize 2 the object goes to (2,2,2), waits, then goes to (0.5,0.5,0.5). These
        /// targets are absolute, not relative to the recorded start scale.
        /// </summary>
        public void ScaleWithReverse(bool isLoop = false)
        {
            var sequence = DOTween.Sequence();
            var scale1 = Vector3.one * _scaleSize;
            var scale2 = (Vector3.one * 1 / _scaleSize);
            sequence.Append(transform.DOScale(scale1, _scaleDuration));
            sequence.AppendInterval(_reverseScaleDuration);
            sequence.Append(transform.DOScale(scale2, _scaleDuration));
            if (isLoop)
            {
                sequence.AppendInterval(_loopScaleDuration);
                // In looping mode a pause is appended and the whole sequence repeats 1000 times.
                sequence.SetLoops(1000);
            }
            sequence.Play();
        }

        public void Move(float startDelay = 0)
        {
            var sequence = DOTween.Sequence();
            if (startDelay > 0)
            {
                sequence.AppendInterval(startDelay);
            }
            // Waypoint world positions are read when Move is called, so moving a waypoint later
            // does not change a running tween.
            Vector3[] path = new Vector3[_movePath.Length];
            for (int i = 0; i < _movePath.Length; i++)
            {
                path[i] = _movePath[i].transform.position;
            }
            sequence.Append(transform.DOPath(path, _moveDuration));
            sequence.Play();
            sequence.OnComplete(() => { if (MoveCompleted != null) MoveCompleted(); });
        }

        public void ReMove()
        {
            transform.DOMove(_startMove, _moveDuration);
        }

        private IEnumerator StartScaleWithDelay()
        {
            yield return new WaitForSeconds(_scaleOnStartDelay);
            ScaleWithReverse(true);
        }
    }
}
