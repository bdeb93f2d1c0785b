/*
 * Runs a rotate-the-tiles maze minigame. Levels are loaded from Resources and grouped into packs,
 * and each level's flat element array is laid out as a grid of cells. Every cell rotation reruns a
 * depth-first search from entry to exit. When a route exists, the UI is blocked, the timer stops
 * and the player is tweened along the route; arriving awards points and, after the food's prize
 * animation, loads the next level. A lose plays a snow collapse over the walkable cells and ends
 * the minigame through Done. The grid, the entry and exit references and the per-cell visited
 * flags are shared state that is rebuilt for each level.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using System.Collections;
using System;
using UnityEngine.UI;
using DRARITEC.UI;
using DRARITEC.Animation;
using DRARITEC.Audio;
using DarkTonic.MasterAudio;

namespace DRARITEC.DormeNo.Minigames.FindPath
{
    public class FindPathGame : CellularGame
    {
        [SerializeField][Header("Префаб игрока")]
        private GameObject _playerPrefab;

        [SerializeField][Space(2f)][Header("Еда")]
        private GameObject[] _food;

        [SerializeField][Space(2f)][Header("Окружение")]
        private GameObject[] _envObjects;

        /// <summary>
        /// Seconds per cell; PushPlayerToExit multiplies it by the route length to get the tween
        /// duration.
        /// </summary>
        [SerializeField][Header("За сколько времени персонаж будет пробегать одну ячейку лабиринта")]
        [Range(0f, 5f)]
        private float _timeToRun;

        [SerializeField]
        private FadeAnimation _faderAnimation;

        [SerializeField]
        private FadeAnimation _pauseAnimation;

        [SerializeField][Space(5f)][Header("Для тутора")]
        private Transform _arrowPosition;

        private GameObject _player;
        private bool _isRandomPacks;
        /// <summary>
        /// Props spawned by SpawnEnvironmentObjects and destroyed in ClearGamefield.
        /// </summary>
        private List<GameObject> _envObjectsOnGameField = new List<GameObject>();
        private FindPathMiniGameLevel _currentLevel;
        /// <summary>
        /// Indexed [row, column], with rows 0..Height-1 and columns 0..Width-1; rebuilt by every
        /// LoadLevel.
        /// </summary>
        private FindPathCell[,] _cellsOnGamefield;
        /// <summary>
        /// Set while scanning the grid in LoadLevel. If a level holds several entry (or exit)
        /// cells, the last one in scan order wins. ClearGamefield sets both back to null.
        /// </summary>
        private FindPathCell _entry;
        private FindPathCell _exit;
        /// <summary>
        /// Running score across levels; ClearGamefield does not reset it, so it keeps growing
        /// through the session.
        /// </summary>
        private int _currentAmountOfPoints;
        private GameObject _selectedFood;
        private IMinigameTutorialController _tutorial;

        [SerializeField][Space(5f)][Header("Звуки игры")]
        [Header("Звук, с которым появляется каждый новый уровень")]
        private Sound _newLvlSound = Sound.FindpathNewLevel;
        [SerializeField][Header("Звук нахождения пути")]
        private Sound _solvedSound = Sound.FindpathSolved;
        [SerializeField][Header("Звук, с которым Бельчонок передвигается по лабиринту")]
        private Sound _walkSound = Sound.FindpathWalk;
        [SerializeField][Header("Звук, с которым Бельчонок достигает цели")]
        private Sound _succeedSound = Sound.FindpathSucceed;
        [SerializeField][Header("Звук фейла (Игрок не успел построить путь)")]
        private Sound _failSound = Sound.FindpathFail;
        [SerializeField][Header("Звук лавины")]
        private Sound _collapseSound = Sound.FindpathSnowCollapse;

        public Transform ArrowPosition { get { return _arrowPosition; } }
        /// <summary>
        /// Flattens the grid through TwoDimArrayToList on every access.
        /// </summary>
        public List<FindPathCell> CellsOnGamefield { get { return _cellsOnGamefield.TwoDimArrayToList(); } }

        public override void Awake()
        {
            base.Awake();
        }

        public override void Start()
        {
            base.Start();

            // Level assets are read from the FindPathMiniGame Resources folder and grouped into
            // packs before GetNextLevel needs them.
            PackedLevels = CellularMinigameGameTools.GetPacks(CellularMinigameGameTools.LoadLevelsFromResources<FindPathMiniGameLevel>("FindPathMiniGame")).ToList();

            // The first level loads only after the screen has faded in. _tutorial is assigned
            // after LoadLevel returns, which still comes before its use in
            // CreateObjectsOnGameField, because that coroutine first yields to the end of the
            // frame.
            _faderAnimation.Fade(true, () =>
            {
                LoadLevel(GetNextLevel());
                _tutorial = GetComponent<IMinigameTutorialController>();

                if (_tutorial.Active())
                {
                    _tutorial.Initialize(this);
                }
            });
        }

        public override void Pause()
        {
            _pauseAnimation.Fade(true, () =>
            {
                // The score panel is hidden only after the pause overlay has finished fading in,
                // and DestoryPause shows it again after the fade out.
                Points.transform.parent.gameObject.SetActive(false);
               base.Pause();
            });
        }

        public override void DestoryPause(Window w)
        {
            _pauseAnimation.Fade(false, () =>
            {
                Points.transform.parent.gameObject.SetActive(true);
                base.DestoryPause(w);
            });
        }

        public override void LoadLevel(CellularLvl level)
        {
            base.LoadLevel(level);

            _currentLevel = (FindPathMiniGameLevel)level;

            // Randomized levels are reshuffled on every load, so replaying the same asset can give
            // a different board.
            if (_currentLevel.IsRandomInGame)
            {
                _currentLevel.SetRandomInCells();
            }

            // ToRectangular splits the flat Elements array by Width; the loops below read the
            // result as [row, column] within Height x Width.
            FindPathElement[,] elRect = _currentLevel.Elements.ToRectangular(_currentLevel.Width);

            _cellsOnGamefield = new FindPathCell[_currentLevel.Height, _currentLevel.Width];

            for (int i = 0; i < _currentLevel.Height ; i++)
            {
                for (int j = 0; j < _currentLevel.Width; j++)
                {
                    var cell = Instantiate(CellPrefab) as FindPathCell;
                    cell.transform.parent = GameParent;
                    // Setting transform.parent keeps world scale, so the scale is reset to one in
                    // the parent's space.
                    cell.transform.localScale = Vector3.one;
                    _cellsOnGamefield[i, j] = cell;
                    _cellsOnGamefield[i, j].SetCellData(elRect[i, j], i, j);
                }
            }

            // Neighbours and events are wired in a second pass because AdjacentElements needs
            // every cell of the grid to exist already.
            for (int i = 0; i < _currentLevel.Height; i++)
            {
                for (int j = 0; j < _currentLevel.Width; j++)
                {
                    _cellsOnGamefield[i, j].SetCellNeighbours(_cellsOnGamefield.AdjacentElements(i, j).ToArray());
                    _cellsOnGamefield[i, j].CellRotation += OnCellRotate;
                    _cellsOnGamefield[i, j].CellBlocks += OnCellBlocks;

                    if (_cellsOnGamefield[i,j].CellData.ElementType == FindPathElementType.entry)
                    {
                        _entry = _cellsOnGamefield[i, j];
                    }

                    if (_cellsOnGamefield[i, j].CellData.ElementType == FindPathElementType.exit)
                    {
                        _exit = _cellsOnGamefield[i, j];
                    }
                }
            }

            // A missing entry or exit is only logged; loading continues.
            if (_entry == null || _exit == null)
            {
                Debug.LogError(CellularMinigameGameTools.FindPathDebugPrefix + "Нет входа или выхода");
            }

            BaseCellsOnGameField = _cellsOnGamefield;

            // The player, food and props are spawned a frame later by this coroutine.
            StartCoroutine(CreateObjectsOnGameField());
        }

        private void OnCellBlocks(FindPathCell pathCell)
        {
            // A blocking cell lights the block indicator on every cell of the grid, not only on
            // itself.
            for (int i = 0; i < _currentLevel.Height; i++)
            {
                for (int j = 0; j < _currentLevel.Width; j++)
                {
                    _cellsOnGamefield[i, j].ShowBlockIndicator();
                }
            }
        }

        private void PushPlayerToExit(List<FindPathCell> pathToExit)
        {
            // Moving the player to the last sibling draws it above the other UI siblings during
            // the run.
            _player.transform.SetAsLastSibling();

            DRARITEC.Audio.SoundExtensions.Play(_solvedSound);

            List<Vector3> pathPositions = new List<Vector3>();

            // The exit's position is replaced by its GetOffset point, so the run ends there rather
            // than at the cell itself. Removing the exit also changes the caller's list.
            var exit = pathToExit.First(x => x.CellData.ElementType == FindPathElementType.exit);

            pathToExit.Remove(exit);

            pathPositions.AddRange(pathToExit.Select(x => x.transform.position));

            Vector3 exitPos = exit.GetOffset();

            pathPositions.Add(exitPos);

            // The duration covers the cells before the exit plus half a cell for the final leg.
            // For example, _timeToRun 0.4 with a route of entry, two cells and exit gives 0.4 * 3
            // + 0.2 = 1.4 s.
            float timeToRun = _timeToRun * (pathToExit.Count) + (_timeToRun / 2);

            _player.GetComponent<FindPathPlayer>().CharAnimator.SetTrigger("run");

            // The facing logic compares cell numbers against this start. The entry is present
            // because OnCellRotate checks it before calling here.
            _player.GetComponent<FindPathPlayer>().InitCurrentCell(pathToExit.FirstOrDefault(x => x.CellData.ElementType == FindPathElementType.entry).CellData.Number);

            // OnLevelComplete fires when the tween ends, and a walk sound plays at each waypoint
            // change.
            _player.transform.DOPath(pathPositions.ToArray(), timeToRun).SetEase(Ease.Linear).OnComplete(OnLevelComplete).OnWaypointChange(x => 
            {
                DRARITEC.Audio.SoundExtensions.Play(_walkSound);
            });
        }

        private void OnCellRotate(FindPathCell cell)
        {
            // Every rotation reruns the full search from scratch; nothing is cached between
            // rotations.
            List<FindPathCell> path = FindPathToExit(_entry, _exit);

            // Only a route holding both entry and exit releases the player; the UI and timer are
            // stopped before the tween starts.
            if (path != null && path.Contains(_entry) && path.Contains(_exit))
            {
                Debug.Log("RELESE THE PLAYER");
                BlockUI(true);
                StopTimer();
                PushPlayerToExit(path);
            }
        }

        private List<FindPathCell> FindPathToExit(FindPathCell entry, FindPathCell exit)
        {
            // The per-direction visited flags are set on every cell first, because the walk reads
            // them to decide which directions are still open.
            foreach (var cell in _cellsOnGamefield.TwoDimArrayToList())
            {
                cell.SetWasThereFlags();
            }

            List<FindPathCell> pathToExit = new List<FindPathCell>();

            // The walk appends cells in post-order, so the raw list runs back toward the entry and
            // can repeat cells.
            RecursevlyFindExit(entry, ref pathToExit);
            //заменяем пути между ячейками на правильный путь через выход, тк первый раз находится неправильный путь

            pathToExit.Reverse(0, pathToExit.Count);

            // Example: entry E opens right to A, and A opens right to exit X. The walk yields E,
            // X, A, X, A, E, which reversed is E, A, X, A, X, E. The first X is at index 2, so the
            // cut keeps E, A, X; the last E within it is at index 0, and dedup leaves E, A, X.
            int indexOfExit1 = pathToExit.FindIndex(x => x.CellData.Number == exit.CellData.Number);

            if (indexOfExit1 == -1)
            {
                // If no exit was reached, null tells OnCellRotate that there is no route.
                return null;
            }

            var newRoute1 = pathToExit.GetRange(0, indexOfExit1+1);

            // Starting from the last entry occurrence drops any loop that returned to the entry
            // before reaching the exit.
            int indexOfEntry2 = newRoute1.FindLastIndex(x => x.CellData.Number == _entry.CellData.Number);

            var newRoute2 = newRoute1.GetRange(indexOfEntry2, newRoute1.Count - indexOfEntry2);

            List<FindPathCell> preparedList = new List<FindPathCell>();

            // Duplicates are dropped while first occurrences are kept, so each cell appears once,
            // in run order.
            foreach (var item in newRoute2)
            {
                if (!preparedList.Contains(item))
                {
                    preparedList.Add(item);
                }
            }

            return preparedList;
        }

        private void RecursevlyFindExit(FindPathCell cell, ref List<FindPathCell> pathToExit)
        {
            if (cell != null)
            {
                Debug.Log(CellularMinigameGameTools.FindPathDebugPrefix + "Зашли в ячейку: " + cell.CellData.Number);

                // The exit is recorded on arrival, before its own directions are explored, so it
                // comes before its post-order entries in the raw list.
                if (cell.CellData.ElementType == FindPathElementType.exit)
                {
                    Debug.Log("Найден выход");

                    if (pathToExit != null)
                    {
                        pathToExit.Add(cell);
                    }
                }

                // A move needs this cell to open toward the neighbour and the neighbour to open
                // back. Each direction of each cell is walked at most once per search, which is
                // what ends the recursion on loops.
                if (cell.CanGoLeft && !cell.WasThereLeft && cell.CellLeft != null && ((FindPathCell) cell.CellLeft).CanGoRight)
                {
                    cell.WasThereLeft = true;
                    RecursevlyFindExit((FindPathCell) cell.CellLeft, ref pathToExit);
                }
                if (cell.CanGoTop && !cell.WasThereTop && cell.CellTop != null && ((FindPathCell) cell.CellTop).CanGoBottom)
                {
                    cell.WasThereTop = true;
                    RecursevlyFindExit((FindPathCell) cell.CellTop, ref pathToExit);
                }
                if (cell.CanGoRight && !cell.WasThereRight && cell.CellRight != null && ((FindPathCell) cell.CellRight).CanGoLeft)
                {
                    cell.WasThereRight = true;
                    RecursevlyFindExit((FindPathCell) cell.CellRight, ref pathToExit);
                }
                if (cell.CanGoBottom && !cell.WasThereBottom && cell.CellBottom != null && ((FindPathCell) cell.CellBottom).CanGoTop)
                {
                    cell.WasThereBottom = true;
                    RecursevlyFindExit((FindPathCell) cell.CellBottom, ref pathToExit);
                }

                // A cell is recorded after its branches return, if it used any direction; cells
                // with no usable opening are left out.
                if (cell.WasThereBottom || cell.WasThereTop || cell.WasThereLeft || cell.WasThereRight)
                {
                    pathToExit.Add(cell);

                    Debug.Log(CellularMinigameGameTools.FindPathDebugPrefix + "Ячейка в пути: " + cell.CellData.Number);
                }
            }
        }

        public override void ClearGamefield()
        {
            base.ClearGamefield();

            foreach (var obj in _envObjectsOnGameField)
            {
                Destroy(obj);
            }

            Destroy(_player);
            Destroy(_selectedFood);

            // Entry and exit are nulled so the next LoadLevel's missing-entry check reflects only
            // the new level.
            _currentLevel = null;
            _entry = null;
            _exit = null;
        }

        protected override IEnumerator CreateObjectsOnGameField()
        {
            // Spawning is deferred to the end of the frame, after LoadLevel and Start's fade
            // callback have finished.
            yield return new WaitForEndOfFrame();

            if  (_entry == null || _playerPrefab == null)
            {
                Debug.LogError(CellularMinigameGameTools.FindPathDebugPrefix + "Нет префаба игрока или входа");
            }

             _player = SpawnObjectOnGameField(_playerPrefab, _entry, false);

            _selectedFood = SpawnObjectOnGameField(GetFoodGameObject(), _exit, false);

            var emptyCells = _cellsOnGamefield.TwoDimArrayToList().Where(x => x.CellData.ElementType == FindPathElementType.empty).ToList();

            // Props appear only from pack 4 on; in packs 1 to 3, GetFoodGameObject also keeps the
            // food fixed.
            if (_currentLevel.Pack > 3)
            {
                SpawnEnvironmentObjects(emptyCells);
            }

            _tutorial.PlayNextStep();

            // The timer starts only after the board has faded into view.
            _faderAnimation.Fade(false, () => 
            {
                StartTimer();
            });
        }

        private void SpawnEnvironmentObjects(List<FindPathCell> emptyCells)
        {
            List<GameObject> remainEnvObjets = _envObjects.ToList();

            // Two distinct empty cells are drawn; c1 is removed before the second draw so c2
            // cannot repeat it.
            if (emptyCells.Count >= 2)
            {
                var c1 = emptyCells.ElementAt(UnityEngine.Random.Range(0, emptyCells.Count));
                emptyCells.Remove(c1);

                var c2 = emptyCells.ElementAt(UnityEngine.Random.Range(0, emptyCells.Count));

                // A number difference of 1 or of Width is treated as touching cells. For example,
                // with Width 5, cells 7 and 12 touch and get a single prop on c1.
                if (Math.Abs(c2.CellData.Number - c1.CellData.Number) == 1 || (Math.Abs(c2.CellData.Number - c1.CellData.Number) == _currentLevel.Width))
                {
                    GameObject selEnvObj = remainEnvObjets.ElementAt(UnityEngine.Random.Range(0, remainEnvObjets.Count));
                    _envObjectsOnGameField.Add(SpawnObjectOnGameField(selEnvObj, c1, true));
                }
                else
                {
                    GameObject selEnvObj1 = remainEnvObjets.ElementAt(UnityEngine.Random.Range(0, remainEnvObjets.Count));
                    _envObjectsOnGameField.Add(SpawnObjectOnGameField(selEnvObj1, c1, true));
                    // Removing the first prefab makes the second prop a different one; this branch
                    // needs at least two prefabs in _envObjects.
                    remainEnvObjets.Remove(selEnvObj1);

                    GameObject selEnvObj2 = remainEnvObjets.ElementAt(UnityEngine.Random.Range(0, remainEnvObjets.Count));
                    _envObjectsOnGameField.Add(SpawnObjectOnGameField(selEnvObj2, c2, true));
                }
            }
            else if (emptyCells.Count == 1)
            {
                GameObject selEnvObj1 = remainEnvObjets.ElementAt(UnityEngine.Random.Range(0, remainEnvObjets.Count));
                _envObjectsOnGameField.Add(SpawnObjectOnGameField(selEnvObj1, emptyCells.FirstOrDefault(), true));
            }
            else
            {
                Debug.LogWarning("Нет пустых ячеек, не могу расставить окружение");
            }
        }

        private GameObject GetFoodGameObject()
        {
            // Packs 1 to 3 use the first food whose lower-cased name contains "nut", or null if
            // none does. Later packs pick any food at random.
            if (_currentLevel.Pack <= 3)
            {
                return _food.FirstOrDefault(x => x.name.ToLower().Contains("nut"));
            }
            else
            {
                return _food[UnityEngine.Random.Range(0, _food.Length)];
            }
        }

        protected override void OnLevelLose()
        {
            base.OnLevelLose();

            // The collapse starts only once the fail sound's variation has finished playing.
            var soundRes = MasterAudio.PlaySound(_failSound.ToString());
            soundRes.ActingVariation.SoundFinished += delegate
            {
                // The walkable cells are every cell that is not empty, entry or exit, in grid
                // order.
                var walkCells = _cellsOnGamefield.TwoDimArrayToList().Where(x => x.CellData.ElementType != FindPathElementType.empty &&
                               x.CellData.ElementType != FindPathElementType.entry && x.CellData.ElementType != FindPathElementType.exit).ToList();

                var lastCell = walkCells.Last();

                _player.GetComponent<FindPathPlayer>().CharAnimator.SetTrigger("sad");

                // The fade and Done wait for the last of these cells to finish its snow animation.
                // The handler is attached before any cell starts snowing.
                lastCell.CellSnowedEnds += (delegate
                {
                    _faderAnimation.Fade(true, () =>
                    {
                        ClearGamefield();
                        Done();
                    });
                });

                DRARITEC.Audio.SoundExtensions.Play(_collapseSound);

                foreach (var cell in walkCells)
                {
                    cell.SnowCellEnds();
                }
            };
        }

        protected override void OnLevelComplete()
        {
            // Points accumulate over levels and feed both CurrentScore and the on-screen text.
            _currentAmountOfPoints += _currentLevel.PointsForLevel;
            CurrentScore = _currentAmountOfPoints;
            Points.text = _currentAmountOfPoints.ToString();

            var animator = _selectedFood.GetComponent<BaseAnimationController>();
            var foodAnimator = _selectedFood.GetComponent<Animator>();

            // The next level loads when the food's animator leaves the Base Layer.PrizeFindPath
            // state. This handler is registered before the Win trigger below.
            animator.Handler.AddLeaveHandler("Base Layer.PrizeFindPath", delegate
            {
                DRARITEC.Audio.SoundExtensions.Play(_newLvlSound);
                _faderAnimation.Fade(true, () =>
                {
                    ClearGamefield();
                    LoadLevel(GetNextLevel());
                });
            });

            _player.GetComponent<FindPathPlayer>().CharAnimator.SetTrigger("happy");

            // Raising the food to the last sibling draws its win animation above the player.
            foodAnimator.transform.SetAsLastSibling();
            DRARITEC.Audio.SoundExtensions.Play(_succeedSound);
            foodAnimator.SetTrigger("Win");
        }

        public override void Done()
        {
            base.Done();

            // Hides the score panel and completes the tutorial before clearing the minigame flag
            // on UIController.
            Points.transform.parent.gameObject.SetActive(false);

            _tutorial.CompleteTutorial();

            UIController.IsMinigame = false;
        }
    }
}
