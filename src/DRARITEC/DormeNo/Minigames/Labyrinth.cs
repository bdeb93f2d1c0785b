/*
 * Runs the labyrinth minigame. It loads every level layout from a JSON resource, picks one, fills
 * the CellInfo grid LabLevelData and has LabyrinthDraw spawn the scene. Each layout is a list of
 * strings whose first entry starts with its level number, followed by semicolon-separated rows;
 * ChooseLevel filters layouts by that number and ParseList turns each cell token into a CellInfo.
 * The hero reports progress through LevelDone and ChangeHp. Every two completions the level number
 * rises, and after the last level has been finished twice, levels and sub-levels are chosen at
 * random. When HP reaches zero, Done ends the game and raises Completed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using DG.Tweening;
using Newtonsoft.Json;
using DRARITEC.Audio;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace DRARITEC.DormeNo.Minigames
{
    [Serializable]
    public class LabyrinthDetails
    {
        public string Name;
        public GameObject Prefub;
    }
    
    public class Labyrinth : MinigameBase
    {
        [SerializeField] private RectTransform _labyrinthRect;
        [SerializeField] private string _skinName;
        [SerializeField] private GameObject _debugPanel;
        [SerializeField] private GameObject _debugButtons;
        [SerializeField] private LabyrinthDraw _labyrinthDraw;

        [SerializeField] private Image _backGround;
        [SerializeField] private Image _fader;
        
        /// <summary>
        /// Environment prefabs matched by GameObject name against cell tokens in ParseList; a token
        /// with no matching prefab spawns nothing.
        /// </summary>
        [SerializeField] private GameObject[] _details;

        [SerializeField] private Dropdown _dropDownlvl1;
        [SerializeField] private Dropdown _dropDownlvl2;
        [SerializeField] private Dropdown _dropDownlvl3;
        [SerializeField] private Dropdown _dropDownlvl4;
        [SerializeField] private Dropdown _dropDownlvl5;
        [SerializeField] private Dropdown _dropDownlvl6;
        [SerializeField] private Dropdown _dropDownlvl7;
        [SerializeField] private Dropdown _dropDownlvl8;
        [SerializeField] private Dropdown _dropDownlvl9;
        [SerializeField] private Dropdown _dropDownlvl10;
        [SerializeField] private Dropdown _dropDownlvl11;

        [SerializeField] private float _playerImmortalityTime = 3f;

        /// <summary>
        /// All layouts from the resource; in each inner list the first string holds the level
        /// number before its first ';' and the remaining strings are the rows.
        /// </summary>
        private List<List<string>> _labLevelList = new List<List<string>>();
        /// <summary>
        /// Row strings of the layout in play, without the header entry.
        /// </summary>
        private List<string> _currentLevel = new List<string>();

        /// <summary>
        /// Exit and hero start cells recorded by ParseList; the tutorial uses them for the target
        /// marker and the arrow.
        /// </summary>
        private CellInfo _exitCell;
        private int _exitCellRow;
        private int _exitCellCol;
        private int _startCellRow;
        private int _startCellCol;

        /// <summary>
        /// Counts tutorial voice lines played; ChangeHp replays the hint on damage only while this
        /// is 5 or less.
        /// </summary>
        private int _tutorialStep = 1;
        private const int _maxLvlTutor = 2;
        
        /// <summary>
        /// Cell grid indexed [column, row], sized in ChooseLevel and filled in ParseList;
        /// HeroMovement reads and writes it directly.
        /// </summary>
        public CellInfo[,] LabLevelData;

        public event Action OnRespawnHero;
        /// <summary>
        /// Level number whose layouts are cached in _currentlvlList; 0 until the first ChooseLevel
        /// call.
        /// </summary>
        private int _lvl = 0;

        /// <summary>
        /// Height and width of one cell, in the labyrinth rect's units, set by CalculateSteps.
        /// </summary>
        public float StepRow
        {
            get; set;
        }
        public float StepColumn
        {
            get; set;
        }

        private bool _repeatTutorial;
        private MiniGame _minigameType;

        private bool _isPlayerImmortal;
        private bool _complete;

        public int LevelIndex
        {
            get; private set;
        }
        public int SubLevelIndex
        {
            get; private set;
        }

        // 1 2 3 4 5 6 7 8 9
        private int _endLvlCounter = 0;
        /// <summary>
        /// Highest level number; after it has been finished MaxShowLastLvl times, ChooseLevel
        /// switches to random levels.
        /// </summary>
        private const int MaxLvl = 9;
        /// <summary>
        /// Number of completions of one level before moving to the next, and the number of
        /// final-level completions that unlock random mode.
        /// </summary>
        private const int MaxShowLastLvl = 2;
        /// <summary>
        /// Upper bound of the random sub-level range used in random mode.
        /// </summary>
        private const int MaxDifficulty = 3;

        /// <summary>
        /// Hearts; starts at 3, and ChangeHp never lets a gain push it above 3.
        /// </summary>
        private int _hp;

        private bool _isAllLevelsCompleted;

        /// <summary>
        /// Completions since the level number last changed; reset when it reaches MaxShowLastLvl.
        /// </summary>
        private int _sameLevelCounter = 0;

        /// <summary>
        /// Layouts of the cached level still available; random picks remove the chosen one, so they
        /// do not repeat until the list empties or the level changes.
        /// </summary>
        private List<List<string>> _currentlvlList = new List<List<string>>();

        /// <summary>
        /// True when the tutorial should play: always when RepeatTutorial is set, otherwise until
        /// the PlayerPrefs key for this minigame type exists.
        /// </summary>
        public bool ConfigValidate
        {
            get
            {
                if (_repeatTutorial)
                {
                    return true;
                }

                if (PlayerPrefs.HasKey(_minigameType + "TutorialComplete"))
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// True while the tutorial still applies in this session, that is, until CompleteTutorial
        /// sets _complete.
        /// </summary>
        public bool Active()
        {
            return ConfigValidate && !_complete;
        }

        public override void Awake()
        {
            base.Awake();
            var cfg = CurrentMinigameSettings;
            _repeatTutorial = cfg.RepeatTutorial;
            _minigameType = cfg.MiniGameType;
        }

        /// <summary>
        /// Loads the layouts and starts level 1 with a random sub-level, since any negative sublvl
        /// requests one, then shows full hearts and restores the fader's scale.
        /// </summary>
        public void Start()
        {
            InitList();
            ChooseLevel(1, -10);
            _hp = 3;
            _scorePanel.ChangeHeart(_hp, false);
            _fader.transform.localScale = Vector3.one;
        }

        /// <summary>
        /// Saves completion unless RepeatTutorial is set; either way, _complete stops the tutorial
        /// for the rest of the session.
        /// </summary>
        private void CompleteTutorial()
        {
            if (!_repeatTutorial)
            {
                PlayerPrefs.SetInt(_minigameType + "TutorialComplete", 1);
            }

            _complete = true;
        }

        private void InitList()
        {
            // Expects a TextAsset named Labyrinth under Resources that holds a JSON array of
            // string arrays.
            TextAsset txtAsset = Resources.Load("Labyrinth") as TextAsset;
            _labLevelList = JsonConvert.DeserializeObject<List<List<string>>>(txtAsset.text);
        }

        public void SetBack(GameObject back)
        {
            Image im = back.GetComponent<Image>();
            _backGround.sprite = im.sprite;
        }

        public GameObject GetHeroGo()
        {
            return _labyrinthDraw.HeroGo.gameObject;
        }

        /// <summary>
        /// Example: a rect 600 wide and 800 high with 8 rows and 6 columns gives StepRow 100 and
        /// StepColumn 100.
        /// </summary>
        private void CalculateSteps(int rl, int cl)
        {
            StepRow = _labyrinthRect.rect.height / rl;
            StepColumn = _labyrinthRect.rect.width / cl;
            _labyrinthDraw.Init(StepRow,StepColumn);
        }

        /// <summary>
        /// Runs after each layout is built. Above level 2 it marks the tutorial complete; otherwise
        /// it plays this level's voice line, marks the exit and draws an arrow from the start cell.
        /// </summary>
        private void ShowTutorial()
        {
            if (!Active())
            {
                return;
            }

            if (LevelIndex > _maxLvlTutor)
            {
                CompleteTutorial();
                return;
            }

            var soundName = string.Empty;
            if (CurrentGame == MiniGame.Labyrinth_Leo)
            {
                soundName = UnityUi.Localization.Localization.Get("SND_LAB_LEO_TUTOR_" + LevelIndex);
            }
            else
            {
                soundName = UnityUi.Localization.Localization.Get("SND_LAB_MILA_TUTOR_" + LevelIndex);
            }
            _tutorialStep++;
            SoundExtensions.Play(DRARITEC.Audio.Sound.ActionBar);
            MasterAudio.PlaySound(soundName);
            _labyrinthDraw.DrawTutorialTarget(_exitCellRow, _exitCellCol);
            // The left, up and down checks run in that order and each open neighbour overrides the
            // one before, so down beats up and up beats left; right is used when none of them is
            // open.
            var arrowDirection = Vector2.right;
            var leftOpen = _startCellCol > 0 && LabLevelData[_startCellCol - 1, _startCellRow].IsFree;
            if (leftOpen)
            {
                arrowDirection = Vector2.left;
            }
            var topOpen = _startCellRow > 0 && LabLevelData[_startCellCol, _startCellRow - 1].IsFree;
            if (topOpen)
            {
                arrowDirection = Vector2.up;
            }
            var bottomOpen = _startCellRow < LabLevelData.GetLength(1) - 1 && LabLevelData[_startCellCol, _startCellRow + 1].IsFree;
            if (bottomOpen)
            {
                arrowDirection = Vector2.down;
            }

            _labyrinthDraw.DrawTutorialArrow(_startCellRow, _startCellCol, arrowDirection);
        }

        /// <summary>
        /// Reloads _currentlvlList when the level changes or the cache is empty, selects a 1-based
        /// sub-level, and builds LabLevelData from it. In random mode the level number is redrawn
        /// from 3 to 9 until it differs from _lvl, and the sub-level is a random 1 to 3.
        /// </summary>
        private void ChooseLevel(int lvl, int sublvl)
        {
            var randLvl = sublvl < 0;

            if (_isAllLevelsCompleted)
            {
                lvl = Random.Range(3, MaxLvl + 1);
            }
            if (_lvl != lvl || _currentlvlList.Count == 0)
            {
                _lvl = lvl;
                _currentlvlList.Clear();
                foreach (List<string> levelRow in _labLevelList)
                {
                    string[] level = levelRow.First().Split(new[] { ';' });
                    var l = int.Parse(level[0]);
                    if (l == lvl)
                    {
                        _currentlvlList.Add(levelRow.GetRange(1, levelRow.Count - 1));
                    }
                }
            }
            if (_isAllLevelsCompleted)
            {
                if (_lvl == lvl)
                {
                    do
                    {
                        lvl = Random.Range(3, MaxLvl + 1);
                    } while (_lvl == lvl);
                    
                }
                _currentlvlList.Clear();
                foreach (List<string> levelRow in _labLevelList)
                {
                    string[] level = levelRow.First().Split(new[] { ';' });
                    var l = int.Parse(level[0]);
                    if (l == lvl)
                    {
                        _currentlvlList.Add(levelRow.GetRange(1, levelRow.Count - 1));
                    }
                } 
            }
            if (randLvl)
            {
                // The integer Random.Range excludes its upper bound, so a cache of 4 layouts
                // yields 1 to 4.
                sublvl = Random.Range(1, _currentlvlList.Count + 1);
            }

            if (_isAllLevelsCompleted)
            {
                sublvl = Random.Range(1, MaxDifficulty + 1);
            }


            LevelIndex = lvl;
            SubLevelIndex = sublvl;
            // sublvl is 1-based, so sub-level 1 is list index 0.
            _currentLevel = _currentlvlList[sublvl - 1];
            if (randLvl && !_isAllLevelsCompleted)
            {
                // Removes the shown layout so later random picks within this level skip it.
                _currentlvlList.Remove(_currentLevel);
            }
            string[] field = _currentLevel.First().Split(new[] { ';' });
            // Columns come from the first row; the last piece after its final ';' is dropped.
            // Example: a row split into 7 pieces gives 6 columns.
            LabLevelData = new CellInfo[field.Length - 1,_currentLevel.Count];
            ParseList();
        }

        /// <summary>
        /// Applies a heart change capped at 3. On tutorial levels a loss replays the voice hint.
        /// Examples: _hp 2 with +1 gives 3; _hp 3 with +1 returns early; _hp 1 with -1 gives 0 and
        /// calls Done.
        /// </summary>
        public void ChangeHp(int change)
        {
            if (LevelIndex <= _maxLvlTutor)
            {
                if (change < 0 && _tutorialStep <= 5)
                {
                    var soundName = string.Empty;
                    if (CurrentGame == MiniGame.Labyrinth_Leo)
                    {
                        soundName = UnityUi.Localization.Localization.Get("SND_LAB_LEO_TUTOR_" + LevelIndex);
                    }
                    else
                    {
                        soundName = UnityUi.Localization.Localization.Get("SND_LAB_MILA_TUTOR_" + LevelIndex);
                    }
                    MasterAudio.PlaySound(soundName);
                }
            }
            // While immortal, damage becomes 0, but the heart display is still refreshed and the
            // tutorial hint above has already played.
            if (change < 0 && _isPlayerImmortal)
            {
                change = 0;
            }

            if (_hp == 3 && change > 0)
            {
                return;
            }

            // Below 3 hearts any change applies; at 3 only losses do.
            if (_hp < 3 || change < 0)
            {
                _hp += change;
            }
            _scorePanel.ChangeHeart(_hp, change > 0);

            // The game ends only when HP is exactly 0.
            if (_hp == 0)
            {
                Done();
            }
        }

        /// <summary>
        /// Write-only; HeroMovement's immortality coroutine sets and clears it.
        /// </summary>
        public bool IsPlayerImmortal
        {
            set { _isPlayerImmortal = value; }
        }

        public float PlayerImmortalityTime
        {
            get { return _playerImmortalityTime; }
        }

        /// <summary>
        /// Destroys every child object under the labyrinth rect and clears LabyrinthDraw's sibling
        /// lists.
        /// </summary>
        private void DestroyAll()
        {
            foreach (Transform child in _labyrinthRect.transform)
            {
                Destroy(child.gameObject);
            }
            _labyrinthDraw.ClearSiblingsLists();
        }

        /// <summary>
        /// Called by the hero after its exit delay. It counts final-level completions toward random
        /// mode, adds a point, and fades the screen out over 0.5 s before ResetLevel runs.
        /// </summary>
        public void LevelDone()
        {
            if (_lvl == MaxLvl)
            {
                _endLvlCounter++;
                if (_endLvlCounter == MaxShowLastLvl)
                {
                    _isAllLevelsCompleted = true;
                    _endLvlCounter = 0;
                }
            }
            CurrentScore++;
            _scorePanel.ChangeScore(CurrentScore);
            _fader.DOFade(1, 0.5f).OnComplete(ResetLevel);
        }

        public event Action Completed;

        /// <summary>
        /// Runs while the fader is opaque: fades back in, removes enemies and labyrinth objects,
        /// then loads the next layout. Example: the second completion of level 4 gives newLvl 5,
        /// while level 9 stays at 9.
        /// </summary>
        private void ResetLevel()
        {
            _fader.DOFade(0, 0.5f);
            _labyrinthDraw.ClerEnemy();
            DestroyAll();
            _sameLevelCounter++;
            var newLvl = _lvl;
            if (_sameLevelCounter >= MaxShowLastLvl)
            {
                _sameLevelCounter = 0;
                if (_lvl == MaxLvl)
                {
                    newLvl = _lvl;
                }
                else
                {
                    newLvl = _lvl + 1;
                }
            }
            ChooseLevel(newLvl, -10);
        }

        /// <summary>
        /// After the base handling, raises Completed, which the hero uses to stop input.
        /// </summary>
        public override void Done()
        {
            base.Done();
            if (Completed != null)
            {
                Completed();
            }
        }

        /// <summary>
        /// Each row is split on ';' with its last piece dropped, and each cell on ',' into tokens.
        /// Every token becomes a CellInfo stored at [column, row], so when a cell has several
        /// tokens the last one stays in the grid. Tokens that match a _details prefab name are
        /// spawned. The hero and enemies are spawned only after the whole grid is filled.
        /// </summary>
        private void ParseList()
        {
            var countRow = 0;
            foreach (var levelRow in _currentLevel)
            {
                var row = levelRow.Split(new[] {';'});
                // Recomputed for every row, using that row's column count.
                CalculateSteps(_currentLevel.Count, row.Length - 1);
                for (var i = 0; i < row.Length - 1; i++)
                {
                    var elements = row[i].Split(new[] { ',' });
                    foreach (var elem in elements)
                    {
                        var el = elem.Trim();
                        var info = new CellInfo();
                        info.InitByName(el);

                        if (info.IsExit)
                        {
                            _exitCellRow = countRow;
                            _exitCellCol = i;
                            _exitCell = info;
                        }
                        if (info.isHeroStartCell)
                        {
                            _startCellRow = countRow;
                            _startCellCol = i;
                        }
                        LabLevelData[i, countRow] = info;
                        if (_details.Any(x => x.name == el))
                        {
                            GameObject go = _details.FirstOrDefault(x => x.name == el);

                            _labyrinthDraw.SpawnEnviroment(info, go, i, countRow);
                        }
                    }
                }
                countRow++;
            }

            _labyrinthDraw.SpawnHeroAndEnemy();

            _labyrinthDraw.SetSiblingsPositions();

            // Runs last because it reads the start and exit cells recorded above.
            ShowTutorial();
        }
    }
}
