/*
 * Moves an object to a serialized position with DOTween, using the anchored position for UI
 * RectTransforms and the local position otherwise. It can also animate or snap the object back.
 * Tween records the position it started from; TweenBack animates to that position, and OnDisable
 * restores it when _resetOnDisable is set. With _tweenOnEnable, Tween runs each time the object is
 * enabled.
 */
using DG.Tweening;
using UnityEngine;

namespace DRARITEC.Zalravio.Animation
{
    public class TweenPosition : MonoBehaviour
    {
        [SerializeField]
        private Vector3 _toPosition;
        [SerializeField]
        private float _tweenTime;
        [SerializeField]
        private float _tweenDelay;
        [SerializeField]
        private bool _tweenOnEnable;
        [SerializeField]
        private bool _resetOnDisable;
        private Vector3 _initialPosition;
        
        public void OnEnable()
        {
            if (_tweenOnEnable)
            {
                Tween();
            }
        }
        
        public void Tween()
        {
            RectTransform rectTransform = GetComponent<RectTransform>();
            if (rectTransform != null)
            {
                // For a RectTransform only the x and y of _toPosition are used, as an anchored
                // position is two-dimensional.
                rectTransform.DOAnchorPos(_toPosition, _tweenTime).SetDelay(_tweenDelay);
                // The start position is stored on each Tween call. If Tween has never run,
                // TweenBack and the reset both go to the origin, which is the field's default.
                _initialPosition = rectTransform.anchoredPosition;
            }
            else
            {
                transform.DOLocalMove(_toPosition, _tweenTime).SetDelay(_tweenDelay);
                _initialPosition = transform.localPosition;
            }
        }

        public void TweenBack()
        {
            RectTransform rectTransform = GetComponent<RectTransform>();
            if (rectTransform != null)
            {
                // Uses the same duration and delay as the forward tween.
                rectTransform.DOAnchorPos(_initialPosition, _tweenTime).SetDelay(_tweenDelay);
            }
            else
            {
                transform.DOLocalMove(_initialPosition, _tweenTime).SetDelay(_tweenDelay);
            }
        }

        public void OnDisable()
        {
            if (_resetOnDisable)
            {
                RectTransform rectTransform = GetComponent<RectTransform>();
                if (rectTransform != null)
                {
                    // Snaps immediately, without a tween.
                    rectTransform.anchoredPosition = _initialPosition;
                }
                else
                {
                    transform.localPosition = _initialPosition;
                }
            }
        }
    }
}
