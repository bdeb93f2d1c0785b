/*
 * Fades a UI Image's alpha over a fixed number of physics steps, each fade starting after an
 * optional delay. Play fades to the serialized target, and PlayReverse fades back to the alpha the
 * image had at Start. The component stays disabled while idle; the delayed coroutines set the
 * endpoints and enable it. FixedUpdate eases the alpha, disables the component again on completion
 * and then calls the callback set by OnComplete.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.Zalravio.Animation
{
    public class TweenAlpha : MonoBehaviour
    {
        [SerializeField]
        [Range(0, 1)]
        private float _toAlpha;
        private float _fromAlpha;
        private float _playAlpha;
        [SerializeField]
        [Range(0.3f, 2.0f)]
        private float _tweenTime;
        [SerializeField]
        private float _tweenDelay;
        private Image _image;
        private Color _initialColor;
        private Action _callback;
        private float _time;
        private float _deltaTime = 1;

        private void Start()
        {
            _image = GetComponent<Image>();
            // Disabled so FixedUpdate does not run until a play coroutine turns it back on.
            enabled = false;
            _initialColor = _image.color;
            _playAlpha = _toAlpha;
            _fromAlpha = _toAlpha;
            // Fraction of the tween covered per physics step: with fixedDeltaTime 0.02 and
            // _tweenTime 0.5 it is 0.04, so a tween takes 25 steps.
            _deltaTime = Time.fixedDeltaTime / _tweenTime;
        }

        public void Play()
        {
            StartCoroutine(PlayInvoke());
        }

        private IEnumerator PlayInvoke()
        {
            yield return new WaitForSeconds(_tweenDelay);
            _fromAlpha = _initialColor.a;
            _toAlpha = _playAlpha;
            enabled = true;
            _time = 0;
        }
        
        public void PlayReverse()
        {
            StartCoroutine(PlayReverseInvoke());
        }

        private IEnumerator PlayReverseInvoke()
        {
            yield return new WaitForSeconds(_tweenDelay);
            _fromAlpha = _image.color.a;
            _toAlpha = _initialColor.a;
            enabled = true;
            _time = 0;
        }
        
        public void OnComplete(Action callback)
        {
            _callback = callback;
        }

        private void FixedUpdate()
        {
            _time = Math.Min(_time + _deltaTime, 1);
            // Lerps from the previous step's result rather than a fixed start, which eases out.
            // Fading 0 to 1 gives 0.04, then 0.04 + 0.96 × 0.08 ≈ 0.117; at _time 1 it lands
            // exactly on the target.
            _fromAlpha = Mathf.Lerp(_fromAlpha, _toAlpha, _time);
            _image.color = new Color(_initialColor.r, _initialColor.g, _initialColor.b, _fromAlpha);
            if (_time >= 1)
            {
                enabled = false;
                _fromAlpha = _toAlpha;
                // The callback stays set and runs after every completed tween, forward or reverse,
                // until OnComplete replaces it.
                if (_callback != null)
                {
                    _callback();
                }
            }
        }
    }
}
