/*
 * Quest step that completes when the mini-game named by Minigame either completes or raises
 * MinigameReplied. After RunStep it waits for the UI controller's MinigameLoaded event, then finds
 * a MinigameBase in the scene and watches both of its end events. When either event fires, both
 * handlers are removed. If the game is a different one, loads are watched again unless the
 * subscription has been disposed. The _stopped flag, set on disposal, keeps a game that ends after
 * disposal from reattaching the load handler.
 */
using System;
using DRARITEC.DormeNo.UI;
using DRARITEC.UI;
using UniRx;
using UnityDI;
using UnityEngine;

namespace DRARITEC.DormeNo.Quest
{
	public class WaitForMinigameToCompleteStep : QuestStepData
	{
		public MiniGame Minigame;
	}

	public class WaitForMinigameToCompleteStepLogic : IQuestStep, IDependent
	{
		private IObserver<Unit> _observer;
		private WaitForMinigameToCompleteStep _data;
		/// <summary>
		/// Cleared on each run and set by disposal; checked before the load handler is reattached.
		/// </summary>
		private bool _stopped;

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
					_stopped = false;
					UiController.MinigameLoaded += MinigameLoadedEventRaised;
				}

				// The quest system disposes the sequence when it reloads the location's quests; the
				// step then stops watching, and the reloaded step watches instead.
				return Disposable.Create(() =>
				{
					_stopped = true;
					UiController.MinigameLoaded -= MinigameLoadedEventRaised;
				});
			});
		}

		private void MinigameLoadedEventRaised()
		{
			// Handles one mini-game load at a time; loads are watched again after another mini-game finishes.
			UiController.MinigameLoaded -= MinigameLoadedEventRaised;

			// FindObjectOfType returns the first active MinigameBase found. If there is none, no
			// handler remains attached, so later loads are not watched.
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
			// Both handlers are removed whichever event fires, so the other event cannot complete
			// the step a second time.
			mg.MinigameCompleted -= Minigame_MinigameCompleted;

			if (mg.CurrentGame == _data.Minigame)
			{
				CompleteStep();
			}
			else if (!_stopped)
			{
				UiController.MinigameLoaded += MinigameLoadedEventRaised;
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
			else if (!_stopped)
			{
				UiController.MinigameLoaded += MinigameLoadedEventRaised;
			}
		}

		private void CompleteStep()
		{
			Debug.Log("Minigame completed step is done");
			_data.IsCompleted = true;
			// Completion is recorded in the data first, so rerunning the step completes at once.
			_observer.OnCompleted();
		}
	}
}
