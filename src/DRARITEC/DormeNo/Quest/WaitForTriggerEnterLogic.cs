/*
 * Quest step that completes when any collider enters the trigger of the SceneInteractiveZone with
 * a matching InteractiveObjectId. The zone is looked up only once, when the step runs. If no zone
 * matches, nothing is subscribed and the step never completes.
 */
using System;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityDI;
using UnityEngine;

namespace DRARITEC.DormeNo.Quest
{
	public class WaitForTriggerEnterLogic : IQuestStep, IDependent
	{
		private WaitForTriggerEnter _data;

		public QuestStepData Data
		{
			get { return _data; }
		}

		public void Init(QuestStepData data)
		{
			_data = data as WaitForTriggerEnter;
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
					//здесь ищем объект по его id
					var zone = GameObject.FindObjectsOfType<SceneInteractiveZone>().FirstOrDefault(w => w.InteractiveObjectId == _data.InteractiveObjectId);
					if (zone != null)
					{
						var col = zone.GetComponent<Collider>();
						// Any entering collider counts. Nothing here filters on what entered or
						// keeps this subscription.
						col.OnTriggerEnterAsObservable().Subscribe(collider =>
						{
							_data.IsCompleted = true;
							obs.OnCompleted();
						});
					}
				}

				return Disposable.Empty;
			});
		}
	}
}
