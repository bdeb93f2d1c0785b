/*
 * Plays the SingleActionAnimationController on the same object as an effect and calls back every
 * waiting caller once the "Base Layer.Action" state is left.
 */
using System;
using UnityDI.SceneObjectBinding;
using UnityEngine;

namespace DRARITEC.Zalravio.Animation
{
    public class SingleAnimationEffect : SceneObject, IEffect
    {
        private SingleActionAnimationController _anim;
        private Action _onAnimationEnd;
        private bool _leaveHandlerAdded;

        public void Start()
        {
            _anim = GetComponent<SingleActionAnimationController>();
            if (_anim == null)
            {
                Debug.LogError("На объекте " + gameObject.name + " забыли добавить SingleActionAnimationController");
            }
        }

        public void Play(Action onAnimationEnd)
        {
            if (_anim != null)
            {
                // Callbacks from several Play calls made before the state ends are combined and
                // all fire together on the next leave. If no controller was found, Play does
                // nothing and the callback never runs.
                _onAnimationEnd += onAnimationEnd;
                if (!_leaveHandlerAdded)
                {
                    // The leave handler is registered on first use only, so repeated plays do not
                    // add duplicate handlers.
                    _anim.Handler.AddLeaveHandler("Base Layer.Action", OnActionLeave);
                    _leaveHandlerAdded = true;
                }
                _anim.Play();
            }
        }

        private void OnActionLeave()
        {
            // Clearing before invoking means a callback that calls Play again waits for the
            // following leave rather than the current one.
            var callback = _onAnimationEnd;
            _onAnimationEnd = null;
            if (callback != null) callback();
        }
    }
}
