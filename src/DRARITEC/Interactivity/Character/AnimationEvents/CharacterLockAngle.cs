/*
 * While the animator is in this state, the PlayerAgent on the animator's object or a parent has
 * CanUpdateAngle off; leaving the state turns it back on.
 */
using UnityEngine;

namespace DRARITEC.Interactivity.Character.AnimationEvents
{
    public class CharacterLockAngle : StateMachineBehaviour
    {

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            animator.GetComponentInParent<PlayerAgent>().CanUpdateAngle = false;
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            animator.GetComponentInParent<PlayerAgent>().CanUpdateAngle = true;
        }
    }
}
