/*
 * Quest step that shows a window from UiShowStep data and completes at once, leaving UI events to
 * manage the window afterwards. The window is held in a static field, so only the first run of any
 * instance opens WindowName. Later runs reuse that window and only set their content. Each run
 * also hooks the window so a mini-game load hides it and an opened BaseGameplayInterface shows it
 * again.
 */
using System;
using DRARITEC.DormeNo.UI;
using DRARITEC.UI;
using UniRx;
using UnityDI;

namespace DRARITEC.DormeNo.Quest
{
	public class UiShowStepLogic : IQuestStep, IDependent
	{
		private UiShowStep _data;
		/// <summary>
		/// Shared across all instances; once set, WindowName of later steps is not opened.
		/// </summary>
		private static Window _window;

		#region DI

		[Dependency]
		public BaseUiController UiController { get; set; }

		#endregion

		public void OnInjected()
		{
		}

		public QuestStepData Data
		{
			get { return _data; }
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
					if (_window == null)
					{
						_window = UiController.OpenWindow(_data.WindowName);
					}
					var customContentWin = _window as CustomContentWindow;

					if (customContentWin != null)
					{
						customContentWin.SetContent(_data.WindowContent);
					}

					// Completion is marked before the handlers are attached, so a resumed step
					// skips all of this through the IsCompleted check.
					_data.IsCompleted = true;

					UiController.MinigameLoaded += delegate { _window.Hide(); };

					UiController.InterfaceOpened += delegate(Interface iface)
					{
						if (iface is BaseGameplayInterface)
						{
							_window.Show(false);
						}
					};

					obs.OnCompleted();
				}

				return Disposable.Empty;
			});
		}

		public void Init(QuestStepData data)
		{
			_data = data as UiShowStep;
		}
	}
}
