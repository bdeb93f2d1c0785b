/*
 * Quest step that completes on the first QuestSystemInitialized event raised after it subscribes.
 * A step already marked completed finishes at once. Otherwise the handler detaches itself on that
 * first event. If initialization happened before the subscription, the step waits for a later
 * event.
 */
using System;
using UniRx;
using UnityDI;

namespace DRARITEC.DormeNo.Quest
{
	public class WaitForQuestSystemInitialized : QuestStepData
	{
	}

	public class WaitForQuestSystemInitializedLogic : IQuestStep, IDependent
	{
		private IObserver<Unit> _observer;
		private WaitForQuestSystemInitialized _data;

		#region DI

		[Dependency]
		public QuestSystem QuestSystem { get; set; }

		#endregion


		public QuestStepData Data
		{
			get { return _data; }
		}

		public void Init(QuestStepData data)
		{
			_data = data as WaitForQuestSystemInitialized;
		}

		public void OnInjected()
		{
		}

		public IObservable<Unit> RunStep()
		{
			return Observable.Create<Unit>(obs =>
			{
				if (_data.IsCompleted)
				{
					obs.OnCompleted();
				}
				else
				{
					_observer = obs;
					QuestSystem.QuestSystemInitialized += QuestSystemOnQuestSystemInitialized;
				}

				return Disposable.Empty;
			});
		}

		private void QuestSystemOnQuestSystemInitialized()
		{
			QuestSystem.QuestSystemInitialized -= QuestSystemOnQuestSystemInitialized;
			_data.IsCompleted = true;
			_observer.OnCompleted();
		}
	}
}
