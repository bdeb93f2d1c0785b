/*
 * Runs the Snakes minigame's four-step guided tutorial, one step per call to PlayNextStep. Each
 * step blocks the game UI, picks snakes by color and cells by number, and loops a hand (or, in the
 * last step, an arrow) over the path to draw. A localized voice line plays, and its finish
 * callback enables input. The first pointer event on a chosen snake head runs the step's handler,
 * which unsubscribes itself, unblocks the UI and removes the hint objects. The final handler marks
 * the tutorial complete and, unless repeating is configured, saves that in PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;
using UnityUi.Localization;

namespace DRARITEC.DormeNo.Minigames.Snakes
{
    public class SnakesTutorial : MonoBehaviour, IMinigameTutorialController
    {
        /// <summary>
        /// The highest step that has content; once _step passes this value, PlayNextStep returns at
        /// once.
        /// </summary>
        private const int MaxStepCount = 4;

        [SerializeField] private GameObject _hand;
        [SerializeField] private GameObject _arrowGameObject;
        [SerializeField] private Transform _arrowPosition;
        [SerializeField] private string _tutorSound1 = "SND_SNAKES_TUTOR_1";

        [SerializeField] private string _tutorSound2 = "SND_SNAKES_TUTOR_2";

        [SerializeField] private string _tutorSound3 = "SND_SNAKES_TUTOR_3";

        [SerializeField] private string _tutorSound4 = "SND_SNAKES_TUTOR_4";

        /// <summary>
        /// Seconds the hint hand spends per cell; a path of N cells takes N times this value.
        /// </summary>
        [SerializeField, Range(0, 5)] private float _timeToPathOneCell = .5f;
        /// <summary>
        /// Current step, 0 before the first call; PlayNextStep increments it before choosing which
        /// step block to run.
        /// </summary>
        private int _step;
        private bool _repeatTutorial;
        private MiniGame _minigameType;
        private bool _complete;
        private SnakesMinigame _gameCotroller;
        private SnakeController _snake;
        private Tweener _currentTween;
        private GameObject _currentHand;
        private SnakeController _additionalSnake;
        private Tweener _additionalTween;
        private GameObject _additionalHand;
        private GameObject _arrow;

        /// <summary>
        /// True when repeating is configured, or when no completion flag is stored for this
        /// minigame type.
        /// </summary>
        public bool ConfigValidate
        {
            get
            {
                if (_repeatTutorial)
                {
                    return true;
                }

                // The key joins the minigame type's string form with a fixed suffix, the same key
                // CompleteTutorial writes.
                if (PlayerPrefs.HasKey(_minigameType + "TutorialComplete"))
                {
                    return false;
                }

                return true;
            }
        }

        public bool Active()
        {
            return ConfigValidate && !_complete;
        }

        /// <summary>
        /// Always false.
        /// </summary>
        public bool CanDo()
        {
            return false;
        }

        public void Initialize(MinigameControllerBase controller)
        {
            // Throws if the controller is not a SnakesMinigame; only its settings are read, while
            // the game reference comes from this object's own SnakesMinigame component.
            var snakesMinigame = (SnakesMinigame) controller;
            var settings = snakesMinigame.CurrentMinigameSettings;
            _repeatTutorial = settings.RepeatTutorial;
            _minigameType = settings.MiniGameType;
            _gameCotroller = GetComponent<SnakesMinigame>();
        }

        /// <summary>
        /// Linear path tween over all given points. For example, three cells at 0.5 s each move in
        /// 1.5 s.
        /// </summary>
        private Tweener RunObjectOnCells(GameObject go, List<Vector3> cellsToRun, float delay = 0f)
        {
            return go.transform.DOPath(cellsToRun.ToArray(), _timeToPathOneCell * cellsToRun.Count).SetEase(Ease.Linear)
                .SetDelay(delay);
        }

        /// <summary>
        /// isFade true fades the first child Image to alpha 0, false brings it to alpha 1; the
        /// default time of 0 makes the change instant.
        /// </summary>
        private Tweener FadeObject(GameObject go, bool isFade, float time = 0f)
        {
            var image = go.GetComponentInChildren<Image>();
            int finishValue = isFade ? 0 : 1;
            return image.DOFade(finishValue, time);
        }

        public void PlayNextStep()
        {
            // After step 4 the next call raises _step to 5, which matches no block, and every
            // later call returns here.
            if (!Active() || _step > MaxStepCount)
            {
                return;
            }

            _step++;
            if (_step == 1)
            {
                _gameCotroller.BlockUI(true);
                _gameCotroller.SetTutorialState(true);
                SnakesCellController cell1 =
                    _gameCotroller.CellsOnGamefield.FirstOrDefault(x => x.CellData.Number == 1);
                SnakesCellController cell2 =
                    _gameCotroller.CellsOnGamefield.FirstOrDefault(x => x.CellData.Number == 2);
                SnakesCellController cell3 =
                    _gameCotroller.CellsOnGamefield.FirstOrDefault(x => x.CellData.Number == 3);
                List<Vector3> cells = new List<Vector3>
                {
                    cell1.transform.position,
                    cell2.transform.position,
                    cell3.transform.position
                };
                // Step 1: the red snake's ghost is put into tutorial state, and the hand loops
                // over cells 1-2-3. Input stays off until the voice line ends.
                _snake = _gameCotroller.Snakes.FirstOrDefault(x => x.SnakeColor == SnakeColor.Red);
                _snake.SnakeGhost.SetTutorualState(true);
                _snake.SnakeGhost.SnakeHeadInput.CanClick = false;
                _currentHand = _gameCotroller.SpawnObjectOnGameField(_hand, _snake.StartCell);
                _currentTween = RunObjectOnCells(_currentHand, cells).SetLoops(-1);
                _snake.SnakeGhost.SnakeHeadInput.PointerSet += TutorStep1OnPointerSet;
                // If the sound cannot be played, the callback runs at once, so the player is never
                // left without input.
                PlayTutorSound(_tutorSound1, () => { _snake.SnakeGhost.SnakeHeadInput.CanClick = true; });
            }

            if (_step == 2)
            {
                _gameCotroller.BlockUI(true);
                _gameCotroller.SetTutorialState(true);
                List<Vector3> cells = new List<Vector3>
                {
                    _gameCotroller.CellsOnGamefield.FirstOrDefault(x => x.CellData.Number == 1).transform.position,
                    _gameCotroller.CellsOnGamefield.FirstOrDefault(x => x.CellData.Number == 2).transform.position,
                    _gameCotroller.CellsOnGamefield.FirstOrDefault(x => x.CellData.Number == 3).transform.position,
                    _gameCotroller.CellsOnGamefield.FirstOrDefault(x => x.CellData.Number == 6).transform.position,
                    _gameCotroller.CellsOnGamefield.FirstOrDefault(x => x.CellData.Number == 9).transform.position,
                    _gameCotroller.CellsOnGamefield.FirstOrDefault(x => x.CellData.Number == 8).transform.position,
                    _gameCotroller.CellsOnGamefield.FirstOrDefault(x => x.CellData.Number == 7).transform.position
                };
                // Step 2: the yellow snake is shown a seven-cell path (1-2-3-6-9-8-7), which loops
                // in 3.5 s at the default speed.
                _snake = _gameCotroller.Snakes.FirstOrDefault(x => x.SnakeColor == SnakeColor.Yellow);
                _snake.SnakeGhost.SetTutorualState(false);
                _snake.SnakeGhost.SnakeHeadInput.CanClick = false;
                _currentHand = _gameCotroller.SpawnObjectOnGameField(_hand, _snake.StartCell);
                _currentTween = RunObjectOnCells(_currentHand, cells).SetLoops(-1);
                _snake.SnakeGhost.SnakeHeadInput.PointerSet += TutorStep2OnPointerSet;
                PlayTutorSound(_tutorSound2, () => { _snake.SnakeGhost.SnakeHeadInput.CanClick = true; });
            }

            if (_step == 3)
            {
                _gameCotroller.BlockUI(true);
                _gameCotroller.SetTutorialState(true);
                List<Vector3> cells = new List<Vector3>
                {
                    _gameCotroller.CellsOnGamefield.FirstOrDefault(x => x.CellData.Number == 2).transform.position,
                    _gameCotroller.CellsOnGamefield.FirstOrDefault(x => x.CellData.Number == 5).transform.position,
                    _gameCotroller.CellsOnGamefield.FirstOrDefault(x => x.CellData.Number == 8).transform.position,
                };
                List<Vector3> secondCells = new List<Vector3>
                {
                    _gameCotroller.CellsOnGamefield.FirstOrDefault(x => x.CellData.Number == 4).transform.position,
                    _gameCotroller.CellsOnGamefield.FirstOrDefault(x => x.CellData.Number == 5).transform.position,
                    _gameCotroller.CellsOnGamefield.FirstOrDefault(x => x.CellData.Number == 6).transform.position,
                };
                // Step 3: two hands, one for the red snake (cells 2-5-8) and one for the blue
                // snake (cells 4-5-6). Both snakes share one handler, so touching either one ends
                // the step.
                _snake = _gameCotroller.Snakes.FirstOrDefault(x => x.SnakeColor == SnakeColor.Red);
                _snake.SnakeGhost.SetTutorualState(false);
                _snake.SnakeGhost.SnakeHeadInput.CanClick = false;
                _currentHand = _gameCotroller.SpawnObjectOnGameField(_hand, _snake.StartCell);
                _currentTween = RunObjectOnCells(_currentHand, cells);
                _snake.SnakeGhost.SnakeHeadInput.PointerSet += TutorStep3OnPointerSet;
                Tweener fadeIn = FadeObject(_currentHand, true, 1);
                _additionalSnake = _gameCotroller.Snakes.FirstOrDefault(x => x.SnakeColor == SnakeColor.Blue);
                _additionalSnake.SnakeGhost.SetTutorualState(false);
                _additionalSnake.SnakeGhost.SnakeHeadInput.CanClick = false;
                _additionalHand = _gameCotroller.SpawnObjectOnGameField(_hand, _additionalSnake.StartCell);
                // The blue hand starts fully transparent, so only the red hand shows at first.
                _additionalHand.GetComponentInChildren<Image>().color = new Color(1, 1, 1, 0);
                _additionalTween = RunObjectOnCells(_additionalHand, secondCells);
                _additionalSnake.SnakeGhost.SnakeHeadInput.PointerSet += TutorStep3OnPointerSet;
                Tweener fadeOut = FadeObject(_additionalHand, true, 1);
                Tweener fadeInFirst = FadeObject(_additionalHand, true);
                Tweener fadeOutFirst = FadeObject(_additionalHand, false);
                // Loop order: hide the blue hand instantly, move the red hand, fade the red hand
                // out over 1 s, show the blue hand instantly, move it, then fade it out over 1 s.
                var seq = DOTween.Sequence().Append(fadeInFirst).Append(_currentTween)
                    .Append(fadeIn).Append(fadeOutFirst).Append(_additionalTween).Append(fadeOut).SetLoops(-1);
                seq.Play();
                PlayTutorSound(_tutorSound3, () =>
                {
                    _snake.SnakeGhost.SnakeHeadInput.CanClick = true;
                    _additionalSnake.SnakeGhost.SnakeHeadInput.CanClick = true;
                });
            }

            // Step 4: the timer is stopped, and an arrow is spawned at _arrowPosition. Red and
            // green snake heads both end the tutorial. UI, tutorial state and the timer are
            // restored only when the voice line ends, not in the handler.
            if (_step == 4)
            {
                _gameCotroller.BlockUI(true);
                _gameCotroller.SetTutorialState(true);
                _gameCotroller.StopTimer();
                _snake = _gameCotroller.Snakes.FirstOrDefault(x => x.SnakeColor == SnakeColor.Red);
                _additionalSnake = _gameCotroller.Snakes.FirstOrDefault(x => x.SnakeColor == SnakeColor.Green);
                _snake.SnakeGhost.SnakeHeadInput.PointerSet += TutorStep4OnPointerSet;
                _additionalSnake.SnakeGhost.SnakeHeadInput.PointerSet += TutorStep4OnPointerSet;
                _arrow = _gameCotroller.SpawnObjectOnGameField(_arrowGameObject, _arrowPosition);
                PlayTutorSound(_tutorSound4, () =>
                {
                    _gameCotroller.StartTimer();
                    _gameCotroller.BlockUI(false);
                    _gameCotroller.SetTutorialState(false);
                });
            }
        }

        private void TutorStep1OnPointerSet(bool b)
        {
            // The handler unsubscribes first, so only the first pointer event acts. It then moves
            // the ghost head back to the start cell with no direction and removes the looping
            // hand.
            _snake.SnakeGhost.SnakeHeadInput.PointerSet -= TutorStep1OnPointerSet;
            _gameCotroller.BlockUI(false);
            _gameCotroller.SetTutorialState(false);
            _snake.SnakeGhost.ChangeHeadCell(_snake.StartCell, SnakeDirection.None, false);
            _snake.SnakeGhost.SetTutorualState(false);
            _currentTween.Kill();
            Destroy(_currentHand);
        }

        private void TutorStep2OnPointerSet(bool b)
        {
            _snake.SnakeGhost.SnakeHeadInput.PointerSet -= TutorStep2OnPointerSet;
            _gameCotroller.BlockUI(false);
            _gameCotroller.SetTutorialState(false);
            _snake.SnakeGhost.SetTutorualState(false);
            _currentTween.Kill();
            Destroy(_currentHand);
        }

        private void TutorStep3OnPointerSet(bool b)
        {
            // Detaches from both snakes, since either one may have raised the event.
            _snake.SnakeGhost.SnakeHeadInput.PointerSet -= TutorStep3OnPointerSet;
            _additionalSnake.SnakeGhost.SnakeHeadInput.PointerSet -= TutorStep3OnPointerSet;
            _gameCotroller.BlockUI(false);
            _gameCotroller.SetTutorialState(false);
            _snake.SnakeGhost.SetTutorualState(false);
            _additionalSnake.SnakeGhost.SetTutorualState(false);
            _currentTween.Kill();
            _additionalTween.Kill();
            Destroy(_currentHand);
            Destroy(_additionalHand);
        }

        private void TutorStep4OnPointerSet(bool b)
        {
            _snake.SnakeGhost.SnakeHeadInput.PointerSet -= TutorStep4OnPointerSet;
            _additionalSnake.SnakeGhost.SnakeHeadInput.PointerSet -= TutorStep4OnPointerSet;
            _snake.SnakeGhost.SetTutorualState(false);
            _additionalSnake.SnakeGhost.SetTutorualState(false);
            Destroy(_arrow);
            // Reached only through the step-4 pointer event, which ends the tutorial.
            CompleteTutorial();
        }

        public void CompleteTutorial()
        {
            // In repeat mode nothing is saved, so ConfigValidate stays true and the tutorial runs
            // again on the next session.
            if (!_repeatTutorial)
            {
                PlayerPrefs.SetInt(_minigameType + "TutorialComplete", 1);
            }

            _complete = true;
        }

        /// <summary>
        /// Resolves the localization key to a sound name and plays it through MasterAudio.
        /// onSoundEnds fires when the playing variation finishes, or right away if no sound was
        /// returned.
        /// </summary>
        private void PlayTutorSound(string localizationKey, Action onSoundEnds)
        {
            string path = Localization.Get(localizationKey);
            var sound = MasterAudio.PlaySound(path);
            if (sound == null)
            {
                Debug.LogError("Отсутсвует локализация звука тутора в миниигре Змейки");
                onSoundEnds?.Invoke();
                return;
            }

            sound.ActingVariation.SoundFinished += () => { onSoundEnds?.Invoke(); };
        }
    }
}
