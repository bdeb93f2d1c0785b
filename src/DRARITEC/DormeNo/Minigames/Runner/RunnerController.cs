using System;
using System.Collections;
using DRARITEC.Audio;
using DRARITEC.UserInput;
using UnityEngine;

namespace DRARITEC.DormeNo.Minigames.Runner
{
    /// <summary>
    /// Runner minigame: the track is built by ParserRunner, ControllerMovedObjects carries the
    /// player, the AI opponent and the camera along +X at the current stage's speed, and the oldest
    /// segment is swapped for a new one in front each time the player leaves it. Every coin
    /// counts one point; hitting an obstacle at body height ends the run.
    /// </summary>
    public class RunnerController : MinigameBase
    {
        /// <summary>
        /// x: length of a track cell, y: distance between lanes.
        /// </summary>
        public Vector2 SizeCell = new Vector2(3f, 2.5f);

        public event Action<bool> IsPauseGame;

        [SerializeField]
        private ParserRunner _parserRunner = null;
        [SerializeField]
        private ControllerMovedObjects _movedObjects = null;
        [SerializeField]
        private DifficultyRunner _difficultyRunner = null;
        [SerializeField]
        private RunnerPlayerAgent _playerAgent = null;
        [SerializeField]
        private CollisionChar _collisionChar = null;
        [SerializeField]
        private AIRunner _aiRunner = null;
        [SerializeField]
        private TouchGameInput _input = null;
        [SerializeField]
        private float _timeToStart = 1f;
        [SerializeField]
        private float _timeToDone = 2f;

        private bool _isRunning;

        public MiniGame TypeRunner => currentGame;

        private void Start()
        {
            _collisionChar.OnCollisionEnter += OnCharCollision;
            _parserRunner.OnUpdatePathAi += _aiRunner.UpdatePath;
            _input.OnDrag += _playerAgent.OnDrag;
            _input.OnPressUp += _playerAgent.OnEndDrag;
            Paused += OnPaused;

            _scorePanel.ChangeScore(CurrentScore);
            _movedObjects.ResetGame();
            _parserRunner.LoadScene(false);
            _parserRunner.ResetPathAi();
            _playerAgent.SetStart();
            _aiRunner.SetStart();
            (TypeRunner == MiniGame.Runner_Yara ? Sound.RunnerYaraStart : Sound.RunnerTigStart).Play();
            StartCoroutine(StartRun());
        }

        private IEnumerator StartRun()
        {
            yield return new WaitForSeconds(_timeToStart);
            _playerAgent.SetRun();
            _aiRunner.SetRun();
            _isRunning = true;
        }

        private void FixedUpdate()
        {
            if (!_isRunning || IsPaused)
            {
                return;
            }

            _movedObjects.UpdateMovedObjects();
            _playerAgent.UpdateChar(true);
            _aiRunner.UpdateAi();

            // The player has left the oldest segment: the AI takes the path of the one it enters
            // and a new segment is laid in front.
            if (_playerAgent.transform.position.x > _parserRunner.GetPosSegment(0))
            {
                _parserRunner.UpdatePathAi();
                _parserRunner.ReloadSegment();
            }
        }

        private void OnCharCollision(CollisionType collision, Collider other)
        {
            if (!_isRunning)
            {
                return;
            }

            Coin coin = other.GetComponentInParent<Coin>();
            if (coin != null)
            {
                coin.OnPlayerCollision();
                CurrentScore++;
                _scorePanel.ChangeScore(CurrentScore);
                Sound.RunnerCoin.Play();
                return;
            }

            // Obstacles below the body are jumped over, those above it are run under.
            if (collision.YType == YCollisionType.Middle)
            {
                GameOver();
            }
        }

        private void GameOver()
        {
            _isRunning = false;
            _movedObjects.GameOver();
            _playerAgent.Crash();
            (TypeRunner == MiniGame.Runner_Yara ? Sound.RunnerBreakYara : Sound.RunnerBreakTig).Play();
            StartCoroutine(WaitAndDone());
        }

        private IEnumerator WaitAndDone()
        {
            yield return new WaitForSeconds(_timeToDone);
            Done();
        }

        private void OnPaused(bool isPaused)
        {
            if (_isRunning)
            {
                _movedObjects.SetSpeed(isPaused ? 0f : _difficultyRunner.Speed);
            }
            if (IsPauseGame != null)
            {
                IsPauseGame(isPaused);
            }
        }
    }
}
