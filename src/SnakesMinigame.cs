/*
 * Runs the snakes minigame from level loading to a win or a loss. Start loads the level packs,
 * fades in, sets up the tutorial and loads a level; LoadLevel builds the cell grid, and a
 * coroutine then spawns a ghost, a head and a SnakeController for each color that has a Start
 * cell. Update detects when every snake rests on its finish and calls OnLevelComplete, which
 * scores and, after a fade, loads the next level. A loss fades out, clears the board and ends the
 * game through Done.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using DRARITEC.Audio;
using DRARITEC.Generic.Extensions;
using DRARITEC.DormeNo.Minigames;
using DRARITEC.DormeNo.Minigames.Snakes;
using DRARITEC.DormeNo.Minigames.Snakes.Control;
using UnityEngine;
using UnityEngine.UI;


public class SnakesMinigame : CellularGame
{

    #region Variables

    [SerializeField, Header("Префаб призрака головы змеи")] 
    private SnakeGhostController _ghostPrefab;
    [SerializeField, Header("Префаб головы змеи")]
    private SnakeHeadController _headPrefab;
    [SerializeField, Header("Фейдер")]
    private FadeAnimation _faderAnimation;
    
    private SnakesLvl _currentLevel;
    private SnakesCellController[,] _cellsOnGamefield;
    private readonly List<SnakeController> _snakes = new List<SnakeController>();
    private int _currentAmountOfPoints;
    private IMinigameTutorialController _tutorial;
    
    #endregion
    
    public bool IsTutorialState { get; private set; }
    public List<SnakesCellController> CellsOnGamefield => _cellsOnGamefield.TwoDimArrayToList();
    public List<SnakeController> Snakes => _snakes;
    
    #region Sounds

    [Space(5), Header("Звуки игры")]
    [SerializeField, Header("Звук, с которым появляется каждый новый уровень")]
    private Sound _newLvlSound = Sound.SnakesNewLevel;
    [SerializeField, Header("Звук фейла")]
    private Sound _failSound = Sound.SnakesFail1;
    [SerializeField, Header("Звук, с которым змейка лочится на фрукте")]
    private Sound _targetSound = Sound.SnakesTarget;
    [SerializeField, Header("Звук выигрыша")]
    private Sound _winSound = Sound.SnakesWin;
    [SerializeField, Header("Звук жевания")]
    private Sound _chewSound = Sound.SnakesChew;

    #endregion
    
    #region UnityMethods
    
    public override void Start()
    {
        base.Start();
        
        Screen.autorotateToPortrait = false;
        Screen.autorotateToPortraitUpsideDown = false;

        PackedLevels = CellularMinigameGameTools
            .GetPacks(CellularMinigameGameTools.LoadLevelsFromResources<SnakesLvl>("SnakesMiniGame")).ToList();

        // The tutorial is fetched inside this fade callback, and LoadLevel also runs from here, so
        // all later uses of _tutorial come after it is set.
        _faderAnimation.Fade(true, () =>
        {
            _tutorial = GetComponent<IMinigameTutorialController>();
            _tutorial.Initialize(this);
            if (_tutorial.Active())
            {
                CurrentPackNumber = 0;
            }
            else
            {
                CurrentPackNumber = 4;
            }
        
            LoadLevel(GetNextLevel());
        });
    }

    public override void Update()
    {
        // The empty check matters because All on an empty list is true; without it, a board whose
        // snakes are not yet spawned would count as won.
        if (!_snakes.IsEmpty())
        {
            // A snake counts only when it sits on its finish with a non-empty path. The flag stops
            // completion from firing again on later frames, and tutorial state holds completion
            // off.
            if (_snakes.All(x => x.SnakeOnFinish && !x.SnakePath.IsEmpty()) && !_lvlCompletedInvoke && !IsTutorialState)
            {
                OnLevelComplete();
            }
        }
        
        base.Update();
    }
    
    #endregion

    public override void Pause()
    {
        _faderAnimation.Fade(true, () =>
        {
            // Hides the score panel while paused; DestoryPause shows it again after fading back
            // in.
            Points.transform.parent.gameObject.SetActive(false);
            base.Pause();
        });
    }

    public override void DestoryPause(DRARITEC.UI.Window w)
    {
        _faderAnimation.Fade(false, () =>
        {
            Points.transform.parent.gameObject.SetActive(true);
            base.DestoryPause(w);
        });
    }
    
    /// <summary>
    /// Set by OnLevelComplete and reset by LoadLevel; it blocks repeat completion and keeps the
    /// chewing effect off once the level is won.
    /// </summary>
    private bool _lvlCompletedInvoke;

    public override void LoadLevel(CellularLvl level)
    {
        base.LoadLevel(level);
        
        _lvlCompletedInvoke = false;

        _currentLevel = level as SnakesLvl;
        // The flat element array becomes a [Height, Width] grid indexed [y, x], matching
        // _cellsOnGamefield.
        SnakesElement[,] levelData = _currentLevel.Elements.ToRectangular(_currentLevel.Width);
        _cellsOnGamefield = new SnakesCellController[_currentLevel.Height,_currentLevel.Width];

        for (int y = 0; y < _currentLevel.Height; y++)
        {
            for (int x = 0; x < _currentLevel.Width; x++)
            {
                var cell = Instantiate(CellPrefab) as SnakesCellController;
                cell.transform.parent = GameParent;
                cell.transform.localScale = Vector3.one;
                _cellsOnGamefield[y,x] = cell;
                _cellsOnGamefield[y,x].SetCellData(levelData[y,x],y,x);
            }
        }
        
        // Neighbours are linked in a second pass because every cell must exist before
        // AdjacentElements can collect it.
        for (int y = 0; y < _currentLevel.Height; y++)
        {
            for (int x = 0; x < _currentLevel.Width; x++)
            {
                _cellsOnGamefield[y, x].SetCellNeighbours(_cellsOnGamefield.AdjacentElements(y,x).ToArray());
            }
        }
        
        BaseCellsOnGameField = _cellsOnGamefield;
        StartCoroutine(CreateObjectsOnGameField());
    }

    protected override IEnumerator CreateObjectsOnGameField()
    {
        // Spawning waits for the end of the frame, by which time the newly instantiated cells have
        // run Start and drawn their base graphics.
        yield return new WaitForEndOfFrame();
        // Every SnakeColor value is tried, None included. A color makes a snake only if some cell
        // is its Start, and finishCell stays null when no Finish cell has that color.
        foreach (SnakeColor color in Enum.GetValues(typeof( SnakeColor)))
        {
            var cellWithColor = CellsOnGamefield.FirstOrDefault(x => 
                x.CellData.SnakeColor == color && x.CellData.Type == SnakesElementType.Start);
            if (cellWithColor!=null)
            {
                var finishCell = CellsOnGamefield.FirstOrDefault(x =>
                    x.CellData.SnakeColor == color && x.CellData.Type == SnakesElementType.Finish);
                
                var ghost = SpawnObjectOnGameField(_ghostPrefab.gameObject, cellWithColor, false);
                var head = SpawnObjectOnGameField(_headPrefab.gameObject, cellWithColor, false);
                
                var snakeGhostController = ghost.GetComponent<SnakeGhostController>();
                var snakeHeadController = head.GetComponent<SnakeHeadController>();
                
                var snakeController = new SnakeController(color,cellWithColor,
                    finishCell,snakeGhostController,snakeHeadController, 
                    _cellsOnGamefield.AdjacentElements(cellWithColor.Ypos,cellWithColor.Xpos).ToList());
                _snakes.Add(snakeController);
                snakeController.SnakeFinished += OnSnakeFinished;
            }
        }
        // Input stays blocked during the fade-in; without an active tutorial it is unblocked at
        // once, without waiting for the fade to end.
        BlockUI();

        _faderAnimation.Fade(false, () =>
        {
            StartTimer();
            _tutorial.PlayNextStep();
        });

        if (!_tutorial.Active())
        {
            BlockUI(false);
        }
    }

    public void SetTutorialState(bool isEnable)
    {
        IsTutorialState = isEnable;
    }

    /// <summary>
    /// Called when a snake reaches or leaves its finish. Leaving stops the eating animation and the
    /// chewing sound; reaching starts them unless the level is already won. The fruit is hidden
    /// while a snake sits on it, and the target sound plays on every arrival.
    /// </summary>
    private void OnSnakeFinished(SnakeController snakeController, bool isFinished)
    {
        if (!isFinished)
        {
            snakeController.SnakeHead.SetEatAnimation(false);
            _chewSound.Stop();
        }
        
        if (isFinished && !_lvlCompletedInvoke)
        {
            snakeController.SnakeHead.SetEatAnimation(true);
            _chewSound.Play();
        }

        snakeController.FinishCell.SetFruitVisible(!isFinished);
        
        if (isFinished)
        {
            _targetSound.Play();
        }
    }

    /// <summary>
    /// Once the list is emptied, Update skips the win check until new snakes are spawned.
    /// </summary>
    public override void ClearGamefield()
    {
        foreach (var snakeController in _snakes)
        {
            snakeController.ClearSnake();
        }

        _snakes.Clear();
        
        base.ClearGamefield();
    }

    protected override void OnLevelLose()
    {
        base.OnLevelLose();
        // The board is cleared and Done is called only after the fail sound finishes and the
        // fade-out completes.
        var sound = MasterAudio.PlaySound(_failSound.ToString());
        sound.ActingVariation.SoundFinished += () =>
        {
            _faderAnimation.Fade(true, () =>
            {
                ClearGamefield();
                Done();
            });
        };
    }

    /// <summary>
    /// Ghost movement is set to the inverse of the block state, so blocking the UI also freezes
    /// every snake ghost.
    /// </summary>
    public override void BlockUI(bool isBlocked = true)
    {
        base.BlockUI(isBlocked);

        foreach (var snakeController in _snakes)
        {
            snakeController.SnakeGhost.SetMovementState(!isBlocked);
        }
    }

    protected override void OnLevelComplete()
    {
        // Points accumulate across levels: with 100 points so far, a level worth 50 brings the
        // score to 150.
        _currentAmountOfPoints += _currentLevel.PointsForLevel;
        CurrentScore = _currentAmountOfPoints;
        Points.text = _currentAmountOfPoints.ToString();
        _lvlCompletedInvoke = true;
        StopTimer();
        foreach (var snakeController in _snakes)
        {
            snakeController.SnakeHead.SetEatAnimation(false);
            snakeController.SnakeGhost.SetMovementState(false);
        }

        // The next level loads only after the win sound ends and the fade-out completes; the
        // new-level sound starts as the fade begins.
        var sound = MasterAudio.PlaySound(_winSound.ToString());
        sound.ActingVariation.SoundFinished += () =>
        {
            _newLvlSound.Play();
            _faderAnimation.Fade(true, () =>
            {
                ClearGamefield();
                LoadLevel(GetNextLevel());
            });
        };
    }

    /// <summary>
    /// Reached after a loss; besides ending the game, it hides the score panel and completes the
    /// tutorial.
    /// </summary>
    public override void Done()
    {
        base.Done();
        Points.transform.parent.gameObject.SetActive(false);
        _tutorial.CompleteTutorial();
        UIController.IsMinigame = false;
    }
    
}
