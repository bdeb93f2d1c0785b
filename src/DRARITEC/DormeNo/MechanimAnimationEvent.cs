/*
 * A state machine behaviour that raises AnimationEventFrameReached once per state visit, as soon
 * as normalized time reaches _frameToRaiseEvent. If the state exits before that point, the event
 * is raised on exit instead. The static Instance holds the most recently awakened behaviour, and
 * TransitionDuration reads from it.
 */
using System;
using UnityEngine;

namespace DRARITEC.DormeNo
{
	public class MechanimAnimationEvent : StateMachineBehaviour
	{
		bool _frameReached;
		
		[Range(0,1f)]
		[SerializeField]
		float _frameToRaiseEvent;

		[SerializeField]
		float _transitionDuration;
		
		[SerializeField]
		protected string _animationName;
		
		public string AnimationName
		{
			get { return _animationName; }
		}
		
		public static MechanimAnimationEvent Instance;
		
		public static float TransitionDuration
		{
			get { return Instance._transitionDuration; }
		}
		
		/// <summary>
		/// Each new instance overwrites Instance, so TransitionDuration reflects the last one
		/// created and needs at least one to exist.
		/// </summary>
		void Awake()
		{
			Instance = this;
		}

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			_frameReached = false;
			StateEnter?.Invoke(animator, stateInfo, layerIndex);
		}

		public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			// Normalized time keeps growing past 1 on looping states, so the flag stops repeats.
			// Example: with a threshold of 0.5, the event fires on the first update where time is
			// at least 0.5, and not again until the state is re-entered.
			var time = stateInfo.normalizedTime;
			if (!_frameReached && time >= _frameToRaiseEvent)
			{
				_frameReached = true;
				AnimationEventFrameReached?.Invoke(animator);
			}
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if (AnimationEventFrameReached != null && !_frameReached)
			{
				AnimationEventFrameReached(animator);
			}
			StateExit?.Invoke(animator, stateInfo, layerIndex);
		}
		
		public event Action<Animator> AnimationEventFrameReached;
		
		public event Action<Animator, AnimatorStateInfo, int> StateEnter;
		
		public event Action<Animator, AnimatorStateInfo, int> StateExit;
	}
}
