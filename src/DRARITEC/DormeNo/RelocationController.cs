using System;
using System.Linq;
using DRARITEC.DormeNo.Data;
using DRARITEC.DormeNo.UI;
using DRARITEC.Model;
using DRARITEC.UI;
using UnityDI;

namespace DRARITEC.DormeNo
{
    /// <summary>
    /// Travel between locations and minigames, and the challenge gates' questions: who leads a
    /// minigame or comics and what score a minigame has.
    /// </summary>
    public class RelocationController
    {
        public event Action GoingToMinigame;
        public event Action<Locations> LocationChanged;

        private MiniGame _currentMinigame;
        private Action _onPass;
        private bool _returnToLocation;

        [Dependency]
        public BaseUiController UIController { get; set; }

        [Dependency]
        public GameModel GameModel { get; set; }

        [Dependency]
        public GameSettings GameSettings { get; set; }

        [Dependency]
        public BaseMinigameConfig BaseMinigameConfig { get; set; }

        /// <summary>
        /// The popup of the last challenge zone entered.
        /// </summary>
        public BuddyPopUp Buddy { get; private set; }

        /// <summary>
        /// Moves the active character to the location's arrival point and loads the location.
        /// </summary>
        public void GoToLocation(Locations location, Portals portal, CharacterType character)
        {
            var portalSetting = GameSettings.PortalsSettings.First(p => p.Location == location);
            GameModel.ActiveCharacter.ChangeLocation(location, portalSetting.Position);
            UIController.LoadLocation(location.ToString());

            var handler = LocationChanged;
            if (handler != null) handler(location);
        }

        /// <summary>
        /// Loads the minigame; closing it brings the player back to the location it was started
        /// from.
        /// </summary>
        public void GoToMinigame(MiniGame game)
        {
            _currentMinigame = game;
            var handler = GoingToMinigame;
            if (handler != null) handler();
            UIController.LoadMinigame(game.ToString());
        }

        /// <summary>
        /// Loads the last minigame again (its replay).
        /// </summary>
        public void GoToMiniGame()
        {
            GoToMinigame(_currentMinigame);
        }

        /// <summary>
        /// Asks in the challenge window whether to play the minigame. Cancel calls onCancel; after
        /// a played minigame onPass leads on, unless returnToLocation sends the player back.
        /// </summary>
        public void GoToMinigame(MiniGame game, Action onPass, Action onCancel, bool returnToLocation)
        {
            var challenge = UIController.OpenWindow("ChallengeWindow") as ChallengeWindow;
            challenge.Init(GetCharacterMiniGame(game));
            challenge.OnConfim += () =>
            {
                _onPass = onPass;
                _returnToLocation = returnToLocation;
                GoToMinigame(game);
            };
            challenge.OnCancel += onCancel;
        }

        /// <summary>
        /// Asks in the challenge window of the comics' character; confirming passes.
        /// </summary>
        public void GoToComics(Comics comics, Comics comicsOtherSide, Action onPass, Action onCancel)
        {
            var challenge = UIController.OpenWindow("ChallengeWindow") as ChallengeWindow;
            challenge.Init(GetCharacterComics(comics));
            challenge.OnConfim += onPass;
            challenge.OnCancel += onCancel;
        }

        public void GameClose()
        {
            var onPass = _onPass;
            _onPass = null;
            if (onPass != null && !_returnToLocation && GetMinigameScore(_currentMinigame) >= 0)
            {
                onPass();
            }
            else
            {
                UIController.LoadLocation(GameModel.GameState.LastOpenedLocation.ToString());
            }
        }

        public CharacterType GetCharacterMiniGame(MiniGame game)
        {
            return BaseMinigameConfig.MinigameList.First(minigame => minigame.MiniGameType == game).CharacterType;
        }

        /// <summary>
        /// Each comics is named after its character ("ComicsTig"); None gives Leo.
        /// </summary>
        public CharacterType GetCharacterComics(Comics comics)
        {
            if (comics == Comics.None)
            {
                return CharacterType.Leo;
            }
            return (CharacterType)Enum.Parse(typeof(CharacterType), comics.ToString().Substring("Comics".Length));
        }

        /// <summary>
        /// The best score, Int32.MinValue while the minigame has not been played.
        /// </summary>
        public int GetMinigameScore(MiniGame game)
        {
            var model = GameModel.GameState.Games.FirstOrDefault(minigame => minigame.MiniGameType == game);
            return model != null ? model.Score : Int32.MinValue;
        }

        /// <summary>
        /// Shows the challenge character's popup, from which it can be bought.
        /// </summary>
        public void ShowHUDIcon(CharacterType character)
        {
            Buddy = UIController.OpenWindow("BuddyPopUp") as BuddyPopUp;
            Buddy.Init(character);
        }
    }
}
