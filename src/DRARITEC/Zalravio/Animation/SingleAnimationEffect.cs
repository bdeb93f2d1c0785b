using System;
using UnityDI.SceneObjectBinding;
using UnityEngine;

namespace DRARITEC.Zalravio.Animation
{
    public class SingleAnimationEffect : SceneObject, IEffect
    {
        private SingleActionAnimationController _anim;

        /// <summary>
        /// Without the controller on the same object, Play does nothing and onAnimationEnd is never
        /// called.
        /// </summary>
        public void Start()
        {
            _anim = GetComponent<SingleActionAnimationController>();
            if (_anim == null)
            {
                Debug.LogError("На объекте " + gameObject.name + " забыли добавить SingleActionAnimationController");
            }
        }

        /// <summary>
        /// The callback runs when the base layer leaves the Action state.
        /// </summary>
        public void Play(Action onAnimationEnd)
        {
            if (_anim != null)
            {
                _anim.Handler.AddLeaveHandler("Base Layer.Action", onAnimationEnd);
                _anim.Play();
            }
        }
    }
}
