/*
 * Quest step that logs one statistics event and then finishes at once. Init must set the
 * StatisticStep data before RunStep runs. On subscribe, a step already marked completed just
 * completes. Otherwise it logs an event named Category_Event_Action, marks the step completed and
 * completes.
 */
using System;
using DRARITEC.Statistics;
using UniRx;
using UnityDI;

namespace DRARITEC.DormeNo.Quest
{
	public class StatisticStepLogic : IQuestStep, IDependent
	{
		private IObserver<Unit> _observer;
		private StatisticStep _data;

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
			_data = data as StatisticStep;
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

					StatsCollector.LogEvent(String.Format("{0}_{1}_{2}", _data.Category, _data.Event, _data.Action));

					_data.IsCompleted = true;
					obs.OnCompleted();
				}

				return Disposable.Empty;
			});
		}
	}
}
