/*
 * Quest step that completes the next time the UI controller opens an interface whose object name
 * contains InterfaceName. It only listens for openings after the step runs, so an interface
 * already open at that moment does not count.
 */
using System;
using DRARITEC.UI;
using UniRx;
using UnityDI;

namespace DRARITEC.DormeNo.Quest
{
	public class WaitForInterfaceIsLoaded : QuestStepData
	{
		/// <summary>
		/// Matched as a substring of the interface's object name, so "Map" also matches
		/// "WorldMapInterface".
		/// </summary>
		public string InterfaceName;
	}

	public class WaitForInterfaceIsLoadedLogic : IQuestStep, IDependent
	{
		private IObserver<Unit> _observer;
		private WaitForInterfaceIsLoaded _data;

		#region DI

		[Dependency]
		public BaseUiController UiController { get; set; }

		#endregion


		public QuestStepData Data
		{
			get { return _data; }
		}

		public void Init(QuestStepData data)
		{
			_data = data as WaitForInterfaceIsLoaded;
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
					UiController.InterfaceOpened += UiControllerOnInterfaceLoaded;
				}

				return Disposable.Empty;
			});
		}

		private void UiControllerOnInterfaceLoaded(Interface iface)
		{
			if (iface.name.Contains(_data.InterfaceName))
			{
				// Detached on the first match, so later openings are not handled.
				UiController.InterfaceOpened -= UiControllerOnInterfaceLoaded;
				_data.IsCompleted = true;
				_observer.OnCompleted();
			}
		}
	}
}
