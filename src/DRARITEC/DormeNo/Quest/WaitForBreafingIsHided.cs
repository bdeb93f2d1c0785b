/*
 * Quest step that shows an NPC briefing in the gameplay interface's NPC window and completes when
 * the briefing is hidden. RunStep waits until some character is active, then until no window is
 * open and no banner is visible, before it calls ShowNpcWindow. ShowNpcWindow detaches the window
 * and banner waits, and the character wait detaches itself before calling it. A PlayerPrefs flag
 * stored under SaveKey is written when ShowOnce is set. If a later Init finds that flag, the step
 * completes without showing the briefing again. DontWait completes the step as soon as the content
 * is set.
 */
using System;
using System.Linq;
using DRARITEC.Banner;
using DRARITEC.DormeNo.Model;
using DRARITEC.DormeNo.UI;
using DRARITEC.Model;
using DRARITEC.UI;
using UniRx;
using UnityDI;
using UnityEngine;

namespace DRARITEC.DormeNo.Quest
{
	public class WaitForBreafingIsHided : QuestStepData
	{
		public Npcs Npc;
		public string WindowContent { get; set; }
		public string LocalizationKey { get; set; }
		public bool DontWait { get; set; }
		public bool ShowOnce { get; set; }
		/// <summary>
		/// When true, the NPC icon is hidden again once the briefing is hidden.
		/// </summary>
		public bool HideAtEnd { get; set; }
	}

	public class WaitForBreafingIsHidedLogic : IQuestStep, IDependent
	{
		private IObserver<Unit> _observer;
		private WaitForBreafingIsHided _data;
		/// <summary>
		/// Static, so it holds the NPC window last set by any instance; this class only writes it.
		/// </summary>
		private static Window _window;
		private NpcWindow _npcWindow;
		/// <summary>
		/// Loaded from PlayerPrefs in Init; when true, ShowNpcWindow completes the step instead of
		/// showing content.
		/// </summary>
		private bool _isAlreadySnown;

		#region DI

		[Dependency]
		public BannerManager BannerManager { get; set; }

		[Dependency]
		public BaseUiController UiController { get; set; }

		[Dependency]
		public GameModel GameModel { get; set; }

		#endregion

		private string SaveKey
		{
			// For example, LocalizationKey "intro" gives the key "introWndKey".
			get { return _data.LocalizationKey + "WndKey"; }
		}

		public QuestStepData Data
		{
			get { return _data; }
		}

		public void Init(QuestStepData data)
		{
			_data = data as WaitForBreafingIsHided;
			// Only a stored value of 1 sets the flag; a missing key or any other value leaves it
			// false.
			if (_data != null && PlayerPrefs.HasKey(SaveKey))
			{
				_isAlreadySnown = PlayerPrefs.GetInt(SaveKey) == 1;
			}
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

					var anyActiveCharacter = GameModel.GameState.Characters.Any(ch => ch.IsActive);
					if (anyActiveCharacter)
					{
						if (UiController.OpenedWindowsCnt == 0 && !BannerManager.BannerVisible)
						{
							ShowNpcWindow();
						}
						else
						{
							// If a window is open and a banner is also visible, both handlers are
							// attached. Each handler rechecks only its own condition.
							if (UiController.OpenedWindowsCnt > 0)
							{
								UiController.WindowClosed += UiControllerOnWindowClosed;
							}

							if (BannerManager.BannerVisible)
							{
								BannerManager.Closed += GvBannerSystemOnClosed;
							}
						}
					}
					else
					{
						// No character is active yet, so every character is watched until one
						// becomes active.
						foreach (var character in GameModel.GameState.Characters)
						{
							character.ActiveStateChanged += GameStateCharacterOnActiveStateChanged;
						}
					}
				}

				return Disposable.Empty;
			});
		}

		private void GvBannerSystemOnClosed()
		{
			if (!BannerManager.BannerVisible)
			{
				ShowNpcWindow();
			}
		}

		private void UiControllerOnWindowClosed(Window window)
		{
			if (UiController.OpenedWindowsCnt == 0)
			{
				ShowNpcWindow();
			}
		}


		private void ShowNpcWindow()
		{
			// Both waits are detached first, so whichever fires first leads to a single showing.
			BannerManager.Closed -= GvBannerSystemOnClosed;
			UiController.WindowClosed -= UiControllerOnWindowClosed;

			var gameplayInterface = UiController.OpenedInterface as GameplayInterface;
			// With no GameplayInterface open, nothing is shown and the step stays pending.
			if (gameplayInterface == null)
				return;

			gameplayInterface.HideNpcIcon(false);

			_npcWindow = gameplayInterface.NpcWindow;
			_window = _npcWindow;

			if (_npcWindow != null)
			{
				// The briefing was shown before, so the step completes without it. Deleting the
				// flag means a later Init no longer skips it.
				if (_isAlreadySnown)
				{
					_data.IsCompleted = true;
					PlayerPrefs.DeleteKey(SaveKey);
					_observer.OnCompleted();
				}
				else
				{
					_npcWindow.BriefingHided += NpcWindowOnBriefingHided;

					if (_data.ShowOnce)
					{
						// The flag is written before the briefing is hidden, so a restart in
						// between makes the next run skip the briefing.
						PlayerPrefs.SetInt(SaveKey, 1);
					}

					if (_data.LocalizationKey.IsNullOrEmpty())
					{
						_npcWindow.SetContent(_data.WindowContent);
					}
					else
					{
						_npcWindow.SetContent(_data.WindowContent, _data.LocalizationKey);
					}

					_npcWindow.SetNpcIcon(_data.Npc);

					if (_data.DontWait)
					{
						_data.IsCompleted = true;
						_observer.OnCompleted();
						return;
					}
				}
			}
		}

		private void GameStateCharacterOnActiveStateChanged(CharacterModel characterModel)
		{
			// A character turning inactive is ignored; only a change to active triggers the
			// showing.
			if (!characterModel.IsActive)
				return;

			foreach (var character in GameModel.GameState.Characters)
			{
				character.ActiveStateChanged -= GameStateCharacterOnActiveStateChanged;
			}

			ShowNpcWindow();
		}

		private void NpcWindowOnBriefingHided(NpcWindow npcWindow)
		{
			if (_data.HideAtEnd)
			{
				var gameplayInetrface = UiController.OpenedInterface as GameplayInterface;
				if (gameplayInetrface != null)
				{
					gameplayInetrface.HideNpcIcon(true);
				}
			}

			_data.IsCompleted = true;
			_observer.OnCompleted();

			// The step completes first. The flag is cleared and the handler removed only when the
			// hidden window's content name matches the one this step set up.
			if (npcWindow != null && npcWindow.ContentName == _npcWindow.ContentName)
			{
				npcWindow.BriefingHided -= NpcWindowOnBriefingHided;
				PlayerPrefs.DeleteKey(SaveKey);
			}
		}
	}
}
