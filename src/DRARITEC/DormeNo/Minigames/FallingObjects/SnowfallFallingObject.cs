/*
 * Sets up a snowfall falling object after the shared base initialisation. Whenever its animator
 * enters a state carrying an ObservableStateMachineTrigger, OnDestroy is called. Bad objects also
 * get a random animation variant on their skeleton animator.
 */
namespace DRARITEC.DormeNo.Minigames.FallingObjects
{
    using Spine.Unity;
    using UniRx;
    using UniRx.Triggers;
    using UnityEngine;
    using Random = UnityEngine.Random;

    public class SnowfallFallingObject : BaseFallingObject
    {
        public override void Init(float timeToReachTheGround)
        {
            base.Init(timeToReachTheGround);
            var rect = GetComponent<RectTransform>();
            var animator = GetComponent<Animator>();

            animator.GetBehaviour<ObservableStateMachineTrigger>().OnStateEnterAsObservable().Subscribe(_ =>
            {
                OnDestroy();
            });
            if (!IsGood)
            {
                var animators = GetComponentInChildren<SkeletonAnimator>();
                if (animators != null)
                {
                    // Integer Random.Range excludes the upper bound, so index is 1, 2 or 3.
                    animators
                        .GetComponent<Animator>()
                        .SetInteger("index", Random.Range(1, 4));
                }
            }
        }
    }
}
