/*
 * Quest step that completes when a CustomContentWindow whose ContentName contains
 * WindowContentName is closed. If no window is open when the step runs, it completes immediately.
 * Otherwise it listens to the UI controller's WindowClosed event until a matching window closes.
 */
using System;
using DRARITEC.UI;
using UniRx;
using UnityDI;

namespace DRARITEC.DormeNo.Quest
{
	public class WaitForCustomContentWindowClose : QuestStepData
	{
		/// <summary>
		/// Matched as a substring, so "intro" also matches a content name such as "intro_2".
		/// </summary>
		public string WindowContentName;
	}

	public class WaitForCustomContentWindowCloseLogic : IQuestStep, IDependent
	{
		private IObserver<Unit> _observer;
		private WaitForCustomContentWindowClose _data;

		#region DI

		[Dependency]
		public BaseUiController UiController { get; set; }

		#endregion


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

					if (UiController.OpenedWindowsCnt == 0)
					{
						_data.IsCompleted = true;
						obs.OnCompleted();
					}
					else
					{
						UiController.WindowClosed += UiControllerOnWindowClosed;
					}
				}

				return Disposable.Empty;
			});
		}

		private void UiControllerOnWindowClosed(Window w)
		{
			// Windows of other types are ignored and the handler stays attached.
			var window = w as CustomContentWindow;

			if (window != null)
			{
				// Other windows closing first keep the step waiting for the one with its content.
				if (window.ContentName.Contains(_data.WindowContentName))
				{
					// Detached before completing, so later closes no longer reach this step.
					UiController.WindowClosed -= UiControllerOnWindowClosed;
					_data.IsCompleted = true;
					_observer.OnCompleted();
				}
			}
		}

		public void Init(QuestStepData data)
		{
			_data = data as WaitForCustomContentWindowClose;
		}
	}
}
