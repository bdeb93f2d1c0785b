/*
 * Base class for a timed grid minigame. LoadLevel allocates a Height×Width cell array and sets up
 * the grid, the timer text and the time slider from a CellularLvl. While the timer is active,
 * Update counts time down, turns the slider to WarningColor near the end and calls OnLevelLose
 * when time runs out; OnLevelLose blocks the cells and stops the timer. OnLevelComplete clears the
 * cells and loads a level picked by GetNextLevel from PackedLevels. LoadLevel must run before
 * StartTimer or BlockUI, because Update, ClearGamefield and BlockUI all read the loaded level's
 * size and time.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DRARITEC.Animation;
using DRARITEC.Generic.Extensions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using DRARITEC.DormeNo;
using DRARITEC.DormeNo.Minigames;

public class CellularGame : MinigameBase
{
    /// <summary>
    /// Level loaded last. Its Height, Width and TimeToPass size the cell loops and drive the
    /// countdown.
    /// </summary>
    CellularLvl _baseCurrentLevel;
    /// <summary>
    /// Set by GetNextLevel once the pack numbers run out. Nothing in this class resets it, so every
    /// later call stays on _packForCircle.
    /// </summary>
    bool _isRandomPacks;

    [Space(5)]
    [Header("Цвета для слайдера времени")]
    public Color WarningColor;
    public Color NormalColor;

    #region Properties

    protected CellularGameCell[,] BaseCellsOnGameField { get; set; }

    [SerializeField]
    UnityEngine.UI.GridLayoutGroup _gameField;
    public UnityEngine.UI.GridLayoutGroup GameField
    {
        get { return _gameField; }
    }
    
    [SerializeField]
    Transform _gameParent;
    public Transform GameParent
    {
        get { return _gameParent; }
    }
    
    [SerializeField]
    CellularGameCell _cellPrefab;
    public CellularGameCell CellPrefab
    {
        get { return _cellPrefab; }
    }

    [SerializeField]
    Text _timer;
    public Text Timer
    {
        get { return _timer; }
    }
    
    [SerializeField]
    Slider _timeSlider;
    public Slider TimeSlider
    {
        get { return _timeSlider; }
    }
    
    [SerializeField]
    Text _points;
    public Text Points
    {
        get { return _points; }
    }

    [SerializeField]
    Transform _canvas;

    protected bool TimerActive { get; set; }
    protected float CurrentTime { get; set; }
    [Header("Пачка для кольцевания уровней?")]
    [SerializeField]
    int _packForCircle = 30;

    protected int CurrentPackNumber { get; set; }

    [SerializeField, Range(1,99)]
    int _warningProcents = 20;

    protected List<CellularPack> PackedLevels { get; set; }

    #endregion


    #region Methods

    public virtual void Start()
    {
        Points.text = 0.ToString();
        // Starts empty; GetLevel and GetNextLevel look packs up in it by PackNumber, not by list
        // index.
        PackedLevels = new List<CellularPack>();

        Timer.text = CurrentTime.ToString();

    }


    #region Timer

    public virtual void StartTimer()
    {
        TimerActive = true;
    }

    public virtual void StopTimer()
    {
        TimerActive = false;
    }

    #endregion

    #region LoadingGameField

    public virtual void LoadLevel(CellularLvl level)
    {
        if (level == null)
        {
            Debug.LogError("Не возможно загрузить уровень");
            return;
        }
        _baseCurrentLevel = level;

        // Indexed [row, column], so the first dimension is Height.
        BaseCellsOnGameField = new CellularGameCell[_baseCurrentLevel.Height, _baseCurrentLevel.Width];

        // When the grid's constraint is a fixed column count, this wraps the cells into rows of
        // Width.
        GameField.constraintCount = level.Width;

        CurrentTime = level.TimeToPass;

        TimeSlider.maxValue = level.TimeToPass;
        TimeSlider.value = TimeSlider.maxValue;

        if (CurrentTime <= 0)
            Debug.LogError(CellularMinigameGameTools.FindPathDebugPrefix + "Время не может быть 0. Проверьте конфигурацию");
        
        
        // The numeric timer is shown only for levels shorter than 100 seconds; Update uses the
        // same check before writing to it.
        Timer.gameObject.SetActive(level.TimeToPass < 100);
        Timer.text = level.TimeToPass.ToString();
            
        // Resets the colour a previous level may have left at WarningColor.
        TimeSlider.fillRect.GetComponent<Image>().color = NormalColor;

        Points.transform.parent.gameObject.SetActive(true);
    }

    public virtual void ClearGamefield()
    {
        if (BaseCellsOnGameField == null)
        {
            Debug.LogError(CellularMinigameGameTools.FindPathDebugPrefix + "Ошибка при уничтожении объектов");
            return;
        }
        
        // Walks the previous level's size; null slots are skipped.
        for (int i = 0; i < _baseCurrentLevel.Height; i++)
        {
            for (int j = 0; j < _baseCurrentLevel.Width; j++)
            {
                if(BaseCellsOnGameField[i,j] != null)
                    Destroy(BaseCellsOnGameField[i, j].gameObject);
            }
        }
    }

    protected virtual void OnLevelLose()
    {
        BlockUI(true);
        StopTimer();
    }
    
    protected virtual void OnLevelComplete()
    {
        ClearGamefield();
        // If GetNextLevel returns null, LoadLevel logs an error and returns without loading
        // anything.
        LoadLevel(GetNextLevel());
    }

    public virtual void BlockUI(bool isBlocked = true)
    {
        for (int i = 0; i < _baseCurrentLevel.Height; i++)
        {
            for (int j = 0; j < _baseCurrentLevel.Width; j++)
            {
                BaseCellsOnGameField[i, j].GetComponent<Button>().interactable = !isBlocked;
            }
        }
    }

    protected virtual IEnumerator CreateObjectsOnGameField()
    {
        yield return new NotImplementedException();
    }

    /// <summary>
    /// Спавним объект на игровом поле
    /// </summary>
    /// <param name="objectPrefab">Префаб объекта</param>
    /// <param name="cell">Ячейка, которую используем для получения позиции объекта</param>
    /// <param name="insideCell">Положить объек в ячейку, или сделать её родителем</param>
    /// <returns>Ссылку на созданный объект</returns>
    public GameObject SpawnObjectOnGameField(GameObject objectPrefab, CellularGameCell cell, bool insideCell = false)
    {
        GameObject go = Instantiate(objectPrefab);
        // Setting transform.parent keeps the world transform, so the world position is copied from
        // the cell, and the local scale is reset afterwards to undo any scale carried over from
        // the new parent.
        go.transform.parent = insideCell ? cell.transform : _canvas;
        go.transform.position = cell.transform.position;
        go.transform.localScale = Vector3.one;

        return go;
    }
    
    /// <summary>
    /// Спавним объект на игровом поле
    /// </summary>
    /// <param name="objectPrefab">Префаб объекта</param>
    /// <param name="positionTransform">Позиция, куда будем спавнить</param>
    /// <returns>Ссылку на созданный объект</returns>
    public GameObject SpawnObjectOnGameField(GameObject objectPrefab, Transform positionTransform)
    {
        GameObject go = Instantiate(objectPrefab);
        go.transform.parent = _canvas;
        go.transform.position = positionTransform.position;
        go.transform.localScale = Vector3.one;

        return go;
    }

    #endregion

    #region LevelMnamging

    protected CellularLvl GetNextLevel()
    {
        // Advances to the next pack. With 5 packs, going from pack 5 gives 6, which is above the
        // count and switches to _packForCircle.
        CurrentPackNumber++;

        if (CurrentPackNumber > PackedLevels.Count || _isRandomPacks)
        {
            CurrentPackNumber = _packForCircle;
            _isRandomPacks = true;
        }

        CellularPack curPack = PackedLevels.FirstOrDefault(x => x.PackNumber == CurrentPackNumber);
        if (curPack == null)
        {
            Debug.LogError("Не удалось получить пачку с номером " + CurrentPackNumber);
            return null;
        }


        // Random.Range with ints excludes the upper bound, so this is a valid index into Levels.
        int randLvlId = UnityEngine.Random.Range(0, curPack.Levels.Count);

        return GetLevel(CurrentPackNumber, randLvlId);
    }

    public CellularLvl GetLevel(int pack, int lvl)
    {
        CellularPack curPack = PackedLevels.FirstOrDefault(x => x.PackNumber == pack);
        if (curPack == null)
        {
            Debug.LogError(CellularMinigameGameTools.FindPathDebugPrefix + "Не удалось получить пачку с номером " + pack);
            return null;
        }
        
        // lvl is a position in the pack's Levels, which are sorted by Number, and is not the
        // level's Number itself.
        if (lvl < 0 || lvl >= curPack.Levels.Count)
        {
            Debug.LogError(CellularMinigameGameTools.FindPathDebugPrefix + "Не верный номер уровня " + lvl);
            return null;
        }

        CellularLvl level = curPack.Levels[lvl];

        Debug.Log(CellularMinigameGameTools.FindPathDebugPrefix + "Получен уровень из пачки " + level.Pack + " с номером " + level.Number);

        return level;
    }

    #endregion
    
    #region Update

    public virtual void Update()
    {
        if (TimerActive)
        {
            // Only runs after StartTimer and stops once OnLevelLose calls StopTimer, so the loss
            // fires once.
            CurrentTime -= Time.smoothDeltaTime;

            // Example: CurrentTime 7.46 rounds to 7.5, and truncating gives 7. The text shows "7"
            // and the slider shows 7.5.
            double roudedTime = Math.Round(CurrentTime, 1);
            double intTime = Math.Truncate(roudedTime);
            
            if(_baseCurrentLevel.TimeToPass < 100)
                Timer.text = intTime.ToString();

            // The expression reduces to the rounded remaining time.
            TimeSlider.value = (float)(_baseCurrentLevel.TimeToPass - (_baseCurrentLevel.TimeToPass - roudedTime));

            float procent =  _baseCurrentLevel.TimeToPass / 100f * _warningProcents;

            if (intTime <= procent)
            {
                TimeSlider.fillRect.GetComponent<Image>().color = WarningColor;
            }
            
            // intTime is a whole number, so this triggers at 0, once the rounded time drops below
            // 1. For example, 0.9 truncates to 0.
            if (intTime <= 0.1)
            {
                TimeSlider.value = 0;
                OnLevelLose();
            }
        }
    }

    #endregion

    #endregion
}
