/*
 * Quest step that completes when the WorldInteractiveObject whose Id equals WorldObjectId raises
 * TriggerExited. The object is searched for only once, among objects in the scene when the step
 * runs. With no match, the step stays pending. The handler removes itself on the first exit, so
 * later exits of that object are ignored.
 */
using System;
using System.Linq;
using DRARITEC.UI;
using UniRx;
using UnityDI;
using UnityEngine;

namespace DRARITEC.DormeNo.Quest
{
	public class WaitForTriggerExitLogic : IQuestStep, IDependent
	{
		private IObserver<Unit> _observer;
		private WaitForTriggerExit _data;

		public QuestStepData Data
		{
			get { return _data; }
		}

		public void Init(QuestStepData data)
		{
			_data = data as WaitForTriggerExit;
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
					//здесь ищем объект по его id
					var trigger = GameObject.FindObjectsOfType<WorldInteractiveObject>().FirstOrDefault(w => w.Id == _data.WorldObjectId);
					if (trigger != null)
					{
						//подписяваемся на событие триггера
						trigger.TriggerExited += WorldInteractiveObjectOnTriggerExited;
					}
				}

				return Disposable.Empty;
			});
		}

		private void WorldInteractiveObjectOnTriggerExited(WorldInteractiveObject worldInteractiveObject)
		{
			// Unhooked from the object that raised the event before the step completes.
			worldInteractiveObject.TriggerExited -= WorldInteractiveObjectOnTriggerExited;
			_data.IsCompleted = true;
			_observer.OnCompleted();
		}
	}
}
