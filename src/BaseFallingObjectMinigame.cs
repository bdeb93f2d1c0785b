/*
 * Runs a falling-objects round. Awake gathers the scene's input, tutorial, spawn points and player
 * object, and may start a delayed tutorial. Start launches GameCoroutine, which loops while
 * IsPlaying: each SpawnInterval it spawns a random good or bad prefab at a random spawn point and
 * keeps the instance in SpawnedFallingObjects until it raises Destroying. After NumberOfRepeats
 * full quota cycles, LevelUp raises LevelUpped and moves to the next level. When the loop ends,
 * Done follows three seconds later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DRARITEC.DormeNo;
using DRARITEC.DormeNo.Minigames;
using DRARITEC.DormeNo.Minigames.FallingObjects;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class BaseFallingObjectMinigame : MinigameBase
{
    [Serializable]
    public class FallingObjectsConfig
    {
        /// <summary>
        /// Must hold at least one level, because CurrentDificultyLevel indexes it directly; LevelUp
        /// never moves CurrentLevel past the last entry.
        /// </summary>
        public List<DifficultyLevel> Levels;
        public float CharacterNormalSpeed;
        public float CharacterHalfSpeed;
        /// <summary>
        /// Seconds RaftingPlayerObject waits after a hit before restoring its Hp; that class also
        /// picks one of the two speeds by whether Hp is below 1.
        /// </summary>
        public float TimeToRestoreHp;
    }

    [Serializable]
    public class DifficultyLevel
    {
        /// <summary>
        /// Per-cycle quotas: their sum is the number of spawns in one cycle, and the bad share sets
        /// the chance of a bad spawn.
        /// </summary>
        public int NumberOfGoodObjects;
        public int NumberOfBadObjects;
        public float ObjectTimeToReachGround;
        /// <summary>
        /// Seconds between spawns, waited in scaled time, so a zero Time.timeScale halts spawning.
        /// </summary>
        public float SpawnInterval;
        public int NumberOfRepeats;
    }

    public FallingObjectsConfig Config;

    protected bool IsPlaying = true;

    /// <summary>
    /// Split by IsGood in GameCoroutine; whichever side is picked needs at least one prefab.
    /// </summary>
    [SerializeField] protected BaseFallingObject[] FallingObjects;

    /// <summary>
    /// MoveTo clamps to the x of the first and last entries, so their order in the hierarchy sets
    /// the bounds.
    /// </summary>
    protected SpawnPoint[] SpawnPoints;
    protected int CurrentLevel = 0;

    private bool _isDone = false;
    private Tutorial _tutorial;
    private UserInput _userInput;

    public int Score
    {
        get { return CurrentScore; }
        set { CurrentScore = value; }
    }

    [SerializeField] protected Text ScoreText;
    public List<BaseFallingObject> SpawnedFallingObjects { get; private set; }
    protected BasePlayerObject BaselPlayerObject { get; set; }
    public float WaitToTutorial = 1.5f;

    protected DifficultyLevel CurrentDificultyLevel
    {
        get { return Config.Levels[CurrentLevel]; }
    }

    public event Action LevelUpped;

    public override void Awake()
    {
        SpawnedFallingObjects = new List<BaseFallingObject>();
        _userInput = FindObjectOfType<UserInput>();
        _tutorial = FindObjectOfType<Tutorial>();
        SpawnPoints = GetComponentsInChildren<SpawnPoint>();
        BaselPlayerObject = GetComponentInChildren<BasePlayerObject>();
        
        base.Awake();

        Paused += FallingObjectsOnPause;

        _isDone = false;

        // Has to come before CanDo below, because FallingObjectsTutorial.CanDo builds its
        // PlayerPrefs key from the minigame type stored here.
        FallingObjectsTutorial _fallingObjectsTutorial = _tutorial as FallingObjectsTutorial;
        if (_fallingObjectsTutorial != null)
            _fallingObjectsTutorial.InitFallingObjectTutorData(this);
            
        if (_tutorial != null && _tutorial.CanDo())
        {
            // Runs alongside GameCoroutine; the tutorial reads SpawnedFallingObjects[0] after
            // WaitToTutorial, so an object must have spawned by then.
            StartCoroutine(StartTutorial());
        }
    }

    public void Start()
    {
        StartCoroutine(GameCoroutine());
    }

    protected virtual IEnumerator StartTutorial()
    {
        BaselPlayerObject.StopSounds();
        _userInput.enabled = false;

        yield return new WaitForSeconds(WaitToTutorial);

        _userInput.enabled = true;
        _tutorial.Initialize(this);
    }

    protected virtual void FallingObjectsOnPause(bool b)
    {
        if (b)
        {
            BaselPlayerObject.StopSounds();
        }
    }

    protected virtual void LevelUp()
    {
        if (LevelUpped != null) LevelUpped();

        // The event fires on every call, even at the top level: with three levels, CurrentLevel
        // stays at 2.
        CurrentLevel = Mathf.Min(CurrentLevel + 1, (Config.Levels.Count - 1));
    }

    public virtual void GameOver()
    {
        IsPlaying = false;
    }

    public DG.Tweening.Tweener MoveTo(float x)
    {
        x = Mathf.Clamp(x, SpawnPoints[0].transform.position.x, SpawnPoints[SpawnPoints.Length - 1].transform.position.x);
        return BaselPlayerObject.Move(x);
    }

    public void StopMovingPlayerObject()
    {
        BaselPlayerObject.Stop();
    }

    public override void Done()
    {
        // Guard lets only the first call run base.Done and stop the sounds.
        if (!_isDone)
        {
            base.Done();
            IsPlaying = false;
            _isDone = true;
            BaselPlayerObject.StopSounds();
        }
    }

    protected virtual IEnumerator GameCoroutine()
    {
        int numberOfSpawnedBadObjects = 0;
        int numberOfSpawnedGoodObjects = 0;
        int numberOfRepeats = 0;

        var goodFallingObjectPrefabs =
            FallingObjects.Where(fo => fo.IsGood).ToArray();

        var badFallingObjectPrefabs =
            FallingObjects.Except(goodFallingObjectPrefabs).ToArray();

        while (IsPlaying)
        {
            // Chance of a bad spawn: 2 bad and 6 good give 0.25, so a roll above 0.25 picks good
            // about 75% of the time.
            float percentage = (float) CurrentDificultyLevel.NumberOfBadObjects /
                               (CurrentDificultyLevel.NumberOfBadObjects + CurrentDificultyLevel.NumberOfGoodObjects);
            ScoreText.text = CurrentScore.ToString();

            DifficultyLevel difficultyLevel = Config.Levels[CurrentLevel];

            int index = UnityEngine.Random.Range(0, SpawnPoints.Length);
            bool isGoodObject = UnityEngine.Random.Range(0f, 1f) > percentage;

            // A side whose quota is filled flips to the other: with 1 bad and 3 good, every bad
            // roll after the first bad spawn becomes good.
            if (isGoodObject && numberOfSpawnedGoodObjects >= CurrentDificultyLevel.NumberOfGoodObjects)
            {
                isGoodObject = false;
            }

            if (!isGoodObject && numberOfSpawnedBadObjects >= CurrentDificultyLevel.NumberOfBadObjects)
            {
                isGoodObject = true;
            }

            BaseFallingObject instance = null;

            if (isGoodObject)
            {
                BaseFallingObject randomFallingObjectPrefab =
                    goodFallingObjectPrefabs[UnityEngine.Random.Range(0, goodFallingObjectPrefabs.Length)];
                instance = SpawnPoints[index].Spawn(randomFallingObjectPrefab, CurrentDificultyLevel.ObjectTimeToReachGround);
                numberOfSpawnedGoodObjects++;
            }
            else
            {
                BaseFallingObject randomFallingObjectPrefab =
                    badFallingObjectPrefabs[UnityEngine.Random.Range(0, badFallingObjectPrefabs.Length)];
                instance = SpawnPoints[index].Spawn(randomFallingObjectPrefab, CurrentDificultyLevel.ObjectTimeToReachGround);
                numberOfSpawnedBadObjects++;
            }

            // Keeps SpawnedFallingObjects limited to live instances; the tutorial searches this
            // list.
            instance.Destroying += (o) => SpawnedFallingObjects.Remove(o);
            SpawnedFallingObjects.Add(instance);
            
            yield return new WaitForSeconds(difficultyLevel.SpawnInterval);

            // End of a cycle: with 2 bad, 6 good and NumberOfRepeats 3, the counters reset every 8
            // spawns and LevelUp runs after 24.
            if (numberOfSpawnedBadObjects + numberOfSpawnedGoodObjects >= difficultyLevel.NumberOfBadObjects + difficultyLevel.NumberOfGoodObjects)
            {
                numberOfSpawnedGoodObjects = 0;
                numberOfSpawnedBadObjects = 0;
                if (++numberOfRepeats >= difficultyLevel.NumberOfRepeats)
                {
                    LevelUp();
                    numberOfRepeats = 0;
                }
            }
        }

        // Reached after GameOver or Done clears IsPlaying, once the current spawn wait has ended.
        yield return new WaitForSeconds(3f);
        Done();
    }
}
