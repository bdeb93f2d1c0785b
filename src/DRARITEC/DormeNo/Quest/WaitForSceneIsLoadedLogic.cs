/*
 * Quest step that completes when Unity's SceneManager reports loading a scene whose name equals
 * SceneName. It needs a load that happens after it subscribes; a scene that is already loaded does
 * not count.
 */
using System;
using UniRx;
using UnityDI;
using UnityEngine;

namespace DRARITEC.DormeNo.Quest
{
	public class WaitForSceneIsLoadedLogic : IQuestStep, IDependent
	{
		private WaitForSceneIsLoaded _data;
		private IObserver<Unit> _observer;

		public void Init(QuestStepData data)
		{
			_data = data as WaitForSceneIsLoaded;
		}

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
				_observer = obs;
				if (_data.IsCompleted)
				{
					obs.OnCompleted();
				}
				else
				{
					UnityEngine.SceneManagement.SceneManager.sceneLoaded += SceneManager_sceneLoaded;
				}
				return Disposable.Empty;
			});
		}

		private void SceneManager_sceneLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
		{
			// Exact, case-sensitive name comparison. Loads of other scenes leave the handler
			// attached and the step pending.
			if (scene.name == _data.SceneName)
			{
				UnityEngine.SceneManagement.SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
				_data.IsCompleted = true;
				_observer.OnCompleted();
			}
		}
	}
}
