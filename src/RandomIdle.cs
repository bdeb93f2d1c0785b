/*
 * On each entry to its animator state, sets IdleIndex to a random integer from 0 to 3.
 */
using UnityEngine;

public class RandomIdle : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        var rand = Random.Range(0, 4);
        animator.SetInteger("IdleIndex", rand);
    }
}
