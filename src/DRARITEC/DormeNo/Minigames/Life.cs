/*
 * Plays a destroy animation by setting the animator's "isDestroy" flag, then removes the object
 * when the animator's MechanimAnimationEvent behaviour reports its event frame.
 */
using UnityDI.SceneObjectBinding;
using UnityEngine;

namespace DRARITEC.DormeNo.Minigames
{
    public class Life : SceneObject
    {
        public Animator LifeAnimator;

        public void Start()
        {
            LifeAnimator.GetBehaviour<MechanimAnimationEvent>().AnimationEventFrameReached += EndDestroy;
        }

        public void StartDestroy()
        {
            LifeAnimator.SetBool("isDestroy", true);
        }

        private void EndDestroy(Animator animator)
        {
            Destroy(gameObject);
        }
    }
}
