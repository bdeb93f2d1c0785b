using System;
using DRARITEC.DormeNo.UI;
using DRARITEC.UI;
using UniRx;
using UnityDI;
using UnityEngine;

namespace DRARITEC.DormeNo.Quest
{
	/// <summary>
	/// Data for a step that completes when the given mini-game is finished or replayed.
	/// </summary>
	public class WaitForMinigameToCompleteStep : QuestStepData
	{
		public MiniGame Minigame;
	}

	public class WaitForMinigameToCompleteStepLogic : IQuestStep, IDependent
	{
		private IObserver<Unit> _observer;
		private WaitForMinigameToCompleteStep _data;

		#region DI

		[Dependency]
		public BaseUiController UiController { get; set; }

		#endregion

		public void Init(QuestStepData data)
		{
			_data = data as WaitForMinigameToCompleteStep;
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
					UiController.MinigameLoaded += MinigameLoadedEventRaised;
				}

				return Disposable.Empty;
			});
		}

		private void MinigameLoadedEventRaised()
		{
			// Handles only the first mini-game load after the step starts.
			UiController.MinigameLoaded -= MinigameLoadedEventRaised;

			// The mini-game is looked up by type in the scene; if none is found the step stays
			// pending.
			var minigame = GameObject.FindObjectOfType<MinigameBase>();
			if (minigame != null)
			{
				minigame.MinigameCompleted += Minigame_MinigameCompleted;
				minigame.MinigameReplied += MinigameOnMinigameReplied;
			}
		}

		private void MinigameOnMinigameReplied(MinigameBase mg)
		{
			mg.MinigameReplied -= MinigameOnMinigameReplied;
			mg.MinigameCompleted -= Minigame_MinigameCompleted;

			// A replay counts as completion, but only for the mini-game named in the step data.
			if (mg.CurrentGame == _data.Minigame)
			{
				CompleteStep();
			}
		}

		private void Minigame_MinigameCompleted(MinigameBase mg)
		{
			mg.MinigameReplied -= MinigameOnMinigameReplied;
			mg.MinigameCompleted -= Minigame_MinigameCompleted;

			if (mg.CurrentGame == _data.Minigame)
			{
				CompleteStep();
			}
		}

		private void CompleteStep()
		{
			Debug.Log("Minigame completed step is done");
			_data.IsCompleted = true;
			_observer.OnCompleted();
		}
	}
}
