/*
 * Quest step that completes when the opened window named WindowName closes. It completes
 * immediately if GetOpenedWindowByName finds no such window. It subscribes to that window's own
 * Closed event rather than the controller's event. On close, it checks that the window's object
 * name contains WindowName before detaching and completing.
 */
using System;
using DRARITEC.UI;
using UniRx;
using UnityDI;

namespace DRARITEC.DormeNo.Quest
{
	public class WaitForWindowClose : QuestStepData
	{
		public string WindowName;
	}

	public class WaitForWindowCloseLogic : IQuestStep, IDependent
	{
		private IObserver<Unit> _observer;
		private WaitForWindowClose _data;

		#region DI

		[Dependency]
		public BaseUiController UiController { get; set; }

		#endregion

		public void Init(QuestStepData data)
		{
			_data = data as WaitForWindowClose;
		}

		public QuestStepData Data
		{
			get { return _data; }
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
					var window = UiController.GetOpenedWindowByName(_data.WindowName);
					if (window == null)
					{
						_data.IsCompleted = true;
						obs.OnCompleted();
					}
					else
					{
						window.Closed += UiController_WindowClosed;
					}
				}

				return Disposable.Empty;
			});
		}

		private void UiController_WindowClosed(Window window)
		{
			// Substring check on the object name; a non-matching close keeps the handler attached.
			if (window.name.Contains(_data.WindowName))
			{
				window.Closed -= UiController_WindowClosed;
				_data.IsCompleted = true;
				_observer.OnCompleted();
			}
		}
	}
};
