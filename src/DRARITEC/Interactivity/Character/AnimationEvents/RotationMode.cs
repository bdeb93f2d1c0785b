/*
 * Turns RotateTransform on for the PlayerAgent on the animator's object or its parents while this
 * animator state runs, and off on exit.
 */
using UnityEngine;

namespace DRARITEC.Interactivity.Character.AnimationEvents
{
    public class RotationMode : StateMachineBehaviour
    {
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            animator.GetComponentInParent<PlayerAgent>().RotateTransform = true;
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            animator.GetComponentInParent<PlayerAgent>().RotateTransform = false;
        }
    }
}
