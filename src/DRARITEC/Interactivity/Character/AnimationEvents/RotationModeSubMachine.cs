/*
 * Sets RotateTransform on the animator's parent PlayerAgent for the whole span of a sub-state
 * machine, switching it on when the machine is entered and off when it is exited.
 */
using UnityEngine;

namespace DRARITEC.Interactivity.Character.AnimationEvents
{
    public class RotationModeSubMachine : StateMachineBehaviour
    {

        /// <summary>
        /// Immutable pairing of an animator with a state machine path hash, fixed by the
        /// constructor.
        /// </summary>
        public class OnStateMachineInfo            
        {
            public OnStateMachineInfo(Animator animator, int stateMachinePathHash)
            {
                Animator = animator;
                StateMachinePathHash = stateMachinePathHash;
            }

            public Animator Animator { get; private set; }
            
            public int StateMachinePathHash { get;private set;  }
        }

        public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
        {
            animator.GetComponentInParent<PlayerAgent>().RotateTransform = true;
        }

        public override void OnStateMachineExit(Animator animator, int stateMachinePathHash)
        {
            animator.GetComponentInParent<PlayerAgent>().RotateTransform = false;
        }
    }
}
