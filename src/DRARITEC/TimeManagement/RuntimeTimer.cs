/*
 * Delayed-callback scheduler keyed by delegate: Invoke stores a due time, Cancel removes it, and
 * each Update runs every callback whose due time has passed.
 */
using System;
using System.Collections.Generic;
using DRARITEC.Patrol.TimeManagement;
using UnityDI;
using UnityDI.SceneObjectBinding;

namespace DRARITEC.TimeManagement
{
	public class RuntimeTimer : IRuntimeTimer
	{
		private readonly Dictionary<Action, DateTime> _runtimeTimersDic = new Dictionary<Action, DateTime>();

		[Dependency]
		public ICurrentTimeProvider CurrentTimeProvider { get; set; }

		public void Invoke(Action action, float delay)
		{
			// Scheduling the same delegate again replaces its due time rather than adding a second
			// call.
			_runtimeTimersDic[action] = CurrentTimeProvider.CurrentTimeUtc.AddSeconds(delay);
		}

		public void Cancel(Action action)
		{
			if (_runtimeTimersDic.ContainsKey(action))
			{
				_runtimeTimersDic.Remove(action);
			}
		}

		public void Update()
		{
			ProcessRuntimeTimers();
		}

		private void ProcessRuntimeTimers()
		{
			DateTime time = CurrentTimeProvider.CurrentTimeUtc;

			// Due callbacks are gathered first because the dictionary can't change during
			// enumeration; each is removed before it runs, so it can reschedule itself.
			var timers = new List<Action>();

			foreach (var kvp in _runtimeTimersDic)
			{
				if (kvp.Value < time)
				{
					timers.Add(kvp.Key);
				}
			}

			foreach (var kvp in timers)
			{
				if (_runtimeTimersDic.ContainsKey(kvp))
				{
					_runtimeTimersDic.Remove(kvp);
				}

				if (kvp != null)
				{
					kvp();
				}
			}
		}
	}
}
