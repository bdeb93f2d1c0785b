/*
 * Quest step that opens the window named in its UiActionStep data and completes only when the user
 * closes that window. On subscribe, a step already marked completed completes at once. Otherwise
 * it opens the window and passes WindowContent only if the window is a CustomContentWindow.
 */
using System;
using DRARITEC.UI;
using UniRx;
using UnityDI;

namespace DRARITEC.DormeNo.Quest
{
	public class UiActionStepLogic : IQuestStep, IDependent
	{
		private UiActionStep _data;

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
					var window = UiController.OpenWindow(_data.WindowName);
					var customContentWin = window as CustomContentWindow;
					if (customContentWin != null)
					{
						customContentWin.SetContent(_data.WindowContent);
					}

					// The step stays pending until this Closed event fires, and only then is it
					// marked completed.
					window.Closed += delegate(Window w)
					{
						_data.IsCompleted = true;
						obs.OnCompleted();
					};
				}

				return Disposable.Empty;
			});
		}

		public void Init(QuestStepData data)
		{
			// The "as" cast leaves _data null for any other data type.
			_data = data as UiActionStep;
		}
	}
}
