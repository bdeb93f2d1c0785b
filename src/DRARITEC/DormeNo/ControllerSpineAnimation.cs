/*
 * Drives an animation handler through a list of named boolean flags, so that starting one
 * animation leaves the requested flag as the only one of the listed flags turned on.
 */
using DRARITEC.Animation;
using DRARITEC.Extensions.Animator;
using UnityEngine;

namespace DRARITEC.DormeNo
{
    public class ControllerSpineAnimation : BaseAnimationController
    {
        [SerializeField] private string[] _flags;

        public void SetFlags(string[] flags)
        {
            this._flags = flags;
        }

        public virtual void ClearAnimation()
        {
            foreach (string flag in _flags)
            {
                Handler[flag] = false;
            }
        }

        public virtual void StartAnimation(string flag)
        {
            // Clearing first stops a flag from an earlier call staying on beside the new one.
            this.ClearAnimation();
            Handler[flag] = true;
        }
    }
}
