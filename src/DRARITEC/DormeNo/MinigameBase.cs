/*
 * Base class for a minigame controller: it tracks the score, the pause state and the end of the
 * game, and raises events at each stage. A subclass calls Done when play ends. Done raises
 * MinigameDone once and opens the result window. That window's replay button leads to GameReplay,
 * which raises MinigameReplied and reloads the minigame. Its cancel button leads to GameClose,
 * which leaves the minigame and then raises MinigameCompleted. Pause opens a pause window, and
 * that window's Closed event clears IsPaused, so Paused listeners get true and then false.
 */
using System;
using System.Linq;
using DG.Tweening;
using DRARITEC.Banner;
using DRARITEC.Generic.Extensions;
using DRARITEC.DormeNo.InAppPurchase;
using DRARITEC.Model;
using DRARITEC.UI;
using UnityDI;
using DRARITEC.DormeNo.Minigames;
using UnityEngine;

namespace DRARITEC.DormeNo
{
    public class MinigameBase : MinigameControllerBase
    {
        public event Action<MinigameBase> MinigameCompleted;
        public event Action<MinigameBase> MinigameReplied;
        public event Action<MinigameBase> MinigameDone;

        [Dependency]
        public GameModel GameModel { get; set; }

        [Dependency]
        public RelocationController RelocationController { get; set; }

        [Dependency]
        public BaseUiController UIController { get; set; }


        [Dependency]
        public BaseMinigameConfig BaseMinigameConfig { get; set; }
        
        [Dependency]
        public IInAppPurchases InAppPurchases { get; set; }

        [Dependency]
        public BannerManager BannerManager { get; set; }

        [SerializeField]
        protected ScorePanel _scorePanel;

        [SerializeField]
        protected MiniGame currentGame;

        public MiniGame CurrentGame { get { return currentGame; } }
		     
        /// <summary>
        /// The count shown on the result screen; ClearParameters sets it back to zero on both
        /// replay and close.
        /// </summary>
        protected int CurrentScore;

        public bool IsPaused { get; private set; }
        public event Action<bool> Paused;

        private EndBriefWindow _gameresult;
        private PauseWindow _gamepause;
        private bool _done;

        /// <summary>
        /// First throws InvalidOperationException if MinigameList has no entry for currentGame, so
        /// every minigame using this class needs a config entry.
        /// </summary>
        public BaseMinigameConfig.Minigame CurrentMinigameSettings =>
            BaseMinigameConfig.MinigameList.Where(minigame => minigame.MiniGameType == currentGame).First();

        public override void Awake()
        {
            // base.Awake runs before GameModel is touched, so the injected properties must be in
            // place by then.
            base.Awake();

            // The active character is turned off for as long as the minigame runs.
            GameModel.ActiveCharacter.Disable();
        }

        public void OnApplicationQuit()
        {
            // Quitting the application counts as ending the game, so MinigameDone listeners still
            // run.
            Done();
        }

        public virtual void Done()
        {
            // A game is done once (a replay loads a new one), however many ends reach it.
            if (_done)
            {
                return;
            }
            _done = true;
            // MinigameDone fires before the result window opens.
            if (MinigameDone != null)
            {
                MinigameDone(this);
            }
            ShowResultScreen();
        }

        /// <summary>
        /// ShowPauseScreen runs before IsPaused is set, so Paused listeners see a window that is
        /// already open.
        /// </summary>
        public virtual void Pause()
        {
            ShowPauseScreen();
            IsPaused = true;
            if (Paused != null)
            {
                Paused(IsPaused);
            }
        }

        /// <summary>
        /// Subscribed to the pause window's Closed event in ShowPauseScreen; it unsubscribes itself
        /// so a later pause window starts clean.
        /// </summary>
        public virtual void DestoryPause(Window w)
        {
            _gamepause.Closed -= DestoryPause;
            IsPaused = false;
            if (Paused != null)
            {
                Paused(IsPaused);
            }
        }

        /// <summary>
        /// Handler for the result window's replay button: MinigameReplied is raised before the
        /// score is reset and the minigame is reloaded.
        /// </summary>
        private void GameReplay()
        {
            _gameresult.OnReplay -= GameClose;
            _gameresult.OnCancel -= GameClose;
            OnMinigameReplied(this);
            ClearParameters();
            RelocationController.GoToMiniGame();
        }

        /// <summary>
        /// Handler for the result window's cancel button: MinigameCompleted is raised only after
        /// RelocationController.GameClose has been asked to leave.
        /// </summary>
        private void GameClose()
        {
            _gameresult.OnReplay -= GameClose;
            _gameresult.OnCancel -= GameClose;
            ClearParameters();
            RelocationController.GameClose();
            OnMinigameCompleted(this);
        }

        private void ClearParameters()
        {
            CurrentScore = 0;
        }

        private void OnMinigameCompleted(MinigameBase minigame)
        {
            var handler = MinigameCompleted;
            if (handler != null)
            {
                handler(minigame);
            }
        }
        private void OnMinigameReplied(MinigameBase minigame)
        {
            var handler = MinigameReplied;
            if (handler != null)
            {
                handler(minigame);
            }
        }

        /// <summary>
        /// The score panel is hidden so it doesn't show over the result window, which is then given
        /// the final CurrentScore.
        /// </summary>
        private void ShowResultScreen()
        {
            if (_scorePanel != null)
            {
                _scorePanel.gameObject.SetActive(false);
            }

            _gameresult = UIController.OpenWindow("MinigameResultScreen_end").GetComponent<EndBriefWindow>();
            _gameresult.Init(currentGame, CurrentScore);
            _gameresult.OnReplay += GameReplay;
            _gameresult.OnCancel += GameClose;

        }

        private void ShowPauseScreen()
        {
            _gamepause = UIController.OpenWindow("MinigamePauseScreen").GetComponent<PauseWindow>();
            _gamepause.Init(currentGame);
            _gamepause.Closed += DestoryPause;
        }
    }
}
