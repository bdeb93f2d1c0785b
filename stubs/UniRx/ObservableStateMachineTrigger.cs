// Replacement for UniRx's ObservableStateMachineTrigger: a state machine behaviour whose state entries become an observable.
using System;
using UnityEngine;

namespace UniRx.Triggers
{
    /// <summary>
    /// Only state entries become a stream in this stub; UniRx's trigger also streams exits,
    /// updates, moves and IK.
    /// </summary>
    public class ObservableStateMachineTrigger : StateMachineBehaviour
    {
        public class OnStateInfo
        {
            public Animator Animator { get; private set; }
            public AnimatorStateInfo StateInfo { get; private set; }
            public int LayerIndex { get; private set; }

            public OnStateInfo(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
            {
                Animator = animator;
                StateInfo = stateInfo;
                LayerIndex = layerIndex;
            }
        }

        private Subject<OnStateInfo> _onStateEnter;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            _onStateEnter?.OnNext(new OnStateInfo(animator, stateInfo, layerIndex));
        }

        public IObservable<OnStateInfo> OnStateEnterAsObservable() => _onStateEnter ?? (_onStateEnter = new Subject<OnStateInfo>());
    }
}
