/*
 * Location exit trigger that lets the player pass only after a comics or a minigame. Start checks
 * a per-transition PlayerPrefs key to learn whether the transition is already passed, and if it
 * isn't, shows the portrait of the character tied to the challenge. Exit picks one of four
 * outcomes: pass freely, play the comics, play the minigame, or mark the transition passed. A
 * finished comics or minigame stores the key and calls LocationExit.GoToLocation, while a cancel
 * pushes the active character back out of the trigger. The outcome is exposed through GamePass and
 * CharacterType.
 */
using System;
using System.Linq;
using DRARITEC.TimeManagement;
using UnityDI;
using UnityDI.SceneObjectBinding;
using DRARITEC.DormeNo.Data;
using DRARITEC.DormeNo.InAppPurchase;
using DRARITEC.DormeNo.Model;
using DRARITEC.DormeNo.SpawnPoints;
using DRARITEC.DormeNo.UI;
using DRARITEC.DormeNo.View;
using DRARITEC.UI;
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.DormeNo
{
	public class TestZoneExit : SceneObject
	{
		/// <summary>
		/// The member name, not its number, forms the PlayerPrefs key: BetweenGladeAndForest gives
		/// "BetweenGladeAndForestIsPassed", so renaming a member loses its stored progress.
		/// </summary>
		public enum TransitionBetweenLocations
		{
			BetweenGladeAndForest = 0,
			BetweenGladeAndCliffs = 1,
			BetweenGladeAndCave = 2,
			BetweenForestAndHills = 3,
			BetweenForestAndCliffs = 4,
			BetweenHillsAndCave = 5,
			BetweenHillsAndCliffs = 6,
			BetweenGladeAndWinter = 7,
			BetweenForestAndSwamp = 8,
		}

		[Serializable]
		public class Transition
		{
			public TransitionBetweenLocations TransitionId;
			/// <summary>
			/// Only Start in this class sets it, so a key that Exit writes later is not reflected
			/// here until the next Start.
			/// </summary>
			public bool IsPassed;
		}

		[SerializeField] private Transition _transition;
		[SerializeField] private MiniGame _miniGame;
        [SerializeField] private Comics _comics;
	    [SerializeField] private Comics _comicsOtherSide;
		/// <summary>
		/// Activated in Start and deactivated by ShowCharacterPic when the transition is not
		/// passed, so it stays visible only for passed transitions.
		/// </summary>
		[SerializeField] private GameObject _gameGo;
		/// <summary>
		/// One portrait object per character; ClearParam deactivates all eight before at most one
		/// is activated.
		/// </summary>
		[SerializeField] private GameObject _leo;
		[SerializeField] private GameObject _tig;
		[SerializeField] private GameObject _yara;
		[SerializeField] private GameObject _mila;
		[SerializeField] private GameObject _cuba;
		[SerializeField] private GameObject _martik;
	    [SerializeField] private GameObject _willy;
        [SerializeField] private GameObject _kino;

		[Dependency]
		public RelocationController RelocationController { get; set; }

		[Dependency]
		public LocationView LocationView { get; set; }

		[Dependency]
		public DRARITEC.Model.GameModel GameModel { get; set; }

		/// <summary>
		/// Reset to Leo at the start of every Exit call, then set to the character whose challenge
		/// is launched.
		/// </summary>
		public CharacterType CharacterType { get; set; }
		public bool GamePass { get; set; }

		private LocationExit _locExit;

		/// <summary>
		/// Saved in Exit before any challenge starts, so OnCancel knows which side the character
		/// came from.
		/// </summary>
		private Vector3 _positionBeforeEnterTrigger;

		public event Action Exited;

		public void Start()
		{
			// Only the key's presence matters; the stored value is never read.
			_transition.IsPassed = PlayerPrefs.HasKey(_transition.TransitionId + "IsPassed");
			_locExit = GetComponentInChildren<LocationExit>();
			if (_gameGo != null)
			{
				_gameGo.SetActive(true);
			}
			
			// Here a minigame takes precedence over comics when choosing the portrait, while
			// ChallengeExit checks comics first.
			if (_miniGame != MiniGame.None)
			{
				CharacterType character = RelocationController.GetCharacterMiniGame(_miniGame);
				ShowCharacterPic(character);
			}
			else
			{
				CharacterType character = RelocationController.GetCharacterComics(_comics);
				ShowCharacterPic(character);
			}
		}

		/// <summary>
		/// Shows the minigame portrait again only when GetMinigameScore returns Int32.MinValue; any
		/// other score leaves the portraits as they are.
		/// </summary>
		private void CheckScore()
		{
			int minigameScore = RelocationController.GetMinigameScore(_miniGame);
			
			print(String.Format("Score for minigame {0} is {1}", _miniGame, minigameScore));

			if (minigameScore == Int32.MinValue)
			{
				CharacterType character = RelocationController.GetCharacterMiniGame(_miniGame);
				ShowCharacterPic(character);
			}
		}

		private void ShowCharacterPic(CharacterType character)
		{
			// A passed transition ends with no portrait shown and _gameGo left as it was.
			ClearParam();
			if (_transition.IsPassed)
			{
				return;
			}
			
			// A character with no case leaves all portraits hidden but still hides _gameGo.
			switch (character)
			{
				case CharacterType.Leo:
					_leo.SetActive(true);
					break;
				case CharacterType.Tig:
					_tig.SetActive(true);
					break;
				case CharacterType.Mila:
					_mila.SetActive(true);
					break;
				case CharacterType.Yara:
					_yara.SetActive(true);
					break;
				case CharacterType.Kuba:
					_cuba.SetActive(true);
					break;
				case CharacterType.Kino:
					_kino.SetActive(true);
					break;
				case CharacterType.Martik:
					_martik.SetActive(true);
					break;
				case CharacterType.Willy:
					_willy.SetActive(true);
					break;
			}
            print("ShowCharacterPic _gameGo = " + _gameGo);

			if (_gameGo != null)
			{
				_gameGo.SetActive(false);
			}
		}

		public void ChallengeExit()
		{
			// Leo is only a default; both branches overwrite it.
			var character = CharacterType.Leo;

			if (_comics != Comics.None)
			{
				character = RelocationController.GetCharacterComics(_comics);
			}
			else
			{
				character = RelocationController.GetCharacterMiniGame(_miniGame);
			}

			RelocationController.ShowHUDIcon(character);
		}

		public void Exit()
		{ 
            // Read from the active character view, so one must exist when Exit runs.
            _positionBeforeEnterTrigger = LocationView.ActiveCharacterView.transform.position;
	        CharacterType = CharacterType.Leo;

            CharacterModel activeCharacter = GameModel.GameState.Characters.FirstOrDefault(x => x.IsActive);
         
			// Skipped while a character switch is in progress or no character is active; only the
			// saved position and the Leo reset happen then.
			if (!LocationView.IsStartChangingCharacter && activeCharacter != null)
			{
				// A trigger with neither a minigame nor a comics lets the player through at once.
				if (_miniGame == MiniGame.None && _comics == Comics.None)
				{
					GamePass = true;
				}
				else if (GameModel.GameState.ComicsState.Any(x => x.ComicsType == _comics))
				{
					// This comics branch runs when the game state lists this comics type; if the
					// transition key already exists, the player passes without replaying.
					if (!PlayerPrefs.HasKey(_transition.TransitionId + "IsPassed"))
					{
						CharacterType = RelocationController.GetCharacterComics(_comics);
						// On completion the key is stored before the location change; on cancel,
						// OnCancel pushes the character back.
						RelocationController.GoToComics(_comics, _comicsOtherSide, () =>
						{
                            PlayerPrefs.SetInt(_transition.TransitionId + "IsPassed", 1);
                            _locExit.GoToLocation();
						    
						}, OnCancel);
					}
                    else
                    {
                        GamePass = true;
                    }
				}
				else 
                if (RelocationController.GetMinigameScore(_miniGame) < 0)
				{
					// A score below zero launches the minigame; the trailing false argument is
					// passed through unchanged.
					CharacterType = RelocationController.GetCharacterMiniGame(_miniGame);
					RelocationController.GoToMinigame(_miniGame, () =>
					{
						PlayerPrefs.SetInt(_transition.TransitionId + "IsPassed", 1);
						_locExit.GoToLocation();

					}, OnCancel, false);
				}
				else
				{
					// A score of zero or more, for example 0, marks the transition passed without
					// playing.
					PlayerPrefs.SetInt(_transition.TransitionId + "IsPassed", 1);
					GamePass = true;
				}
			}
        }
        /// <summary>
        /// Prefers the popup held by RelocationController and falls back to searching the scene for
        /// any BuddyPopUp.
        /// </summary>
        public void LeaveChallenge()
		{
			if (RelocationController.Buddy != null)
			{
				RelocationController.Buddy.Close();
			}
			else
			{
				var buddy = UnityEngine.Object.FindObjectOfType<BuddyPopUp>();
				if (buddy != null)
				{
					buddy.Close();
				}
			}
		}

		private void OnCancel()
		{
			// Moves the character by the sphere radius plus one along the direction from the
			// trigger to the saved entry point. For example, with the entry at (0,0,-5), the
			// trigger at the origin and a radius of 2, it moves 3 units along (0,0,-1). A
			// SphereCollider is needed on this object.
			LocationView.ActiveCharacterView.transform.position += (_positionBeforeEnterTrigger - transform.position).normalized * (GetComponent<SphereCollider>().radius + 1);
		}

		public void OnDestroy() 
        {
            // Hides all portraits when the trigger is destroyed.
            ClearParam();
        }

        private void ClearParam()
        {
            _leo.SetActive(false);
            _tig.SetActive(false);
            _yara.SetActive(false);
            _mila.SetActive(false);
            _cuba.SetActive(false);
            _martik.SetActive(false);
            _kino.SetActive(false);
            _willy.SetActive(false);
        }
	}
}
