/*
 * Quest step that completes SecondsToWait seconds after it is subscribed, using a UniRx timer. The
 * timer's subscription is held in _disposable and released once the timer fires. Because
 * Disposable.Empty is returned, disposing the step's subscription does not stop the timer.
 */
using System;
using UniRx;
using UnityDI;

namespace DRARITEC.DormeNo.Quest
{
	public class WaitForSecondsStepLogic : IQuestStep, IDependent
	{
		private UniRx.CompositeDisposable _disposable;
		private WaitForSecondsStep _data;

		public QuestStepData Data
		{
			get { return _data; }
		}

		public void Init(QuestStepData data)
		{
			_data = data as WaitForSecondsStep;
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
					_disposable = new CompositeDisposable();
					Observable
						.Timer(TimeSpan.FromSeconds(_data.SecondsToWait))
						.DoOnCompleted(() =>
						{
							_data.IsCompleted = true;
							obs.OnCompleted();
							// Clearing disposes the finished timer subscription held in the
							// composite.
							_disposable.Clear();
						}).Subscribe().AddTo(_disposable);
				}

				return Disposable.Empty;
			});
		}
	}
}
