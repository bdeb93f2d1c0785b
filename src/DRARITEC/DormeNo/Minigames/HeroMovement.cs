/*
 * Moves the hero one grid cell at a time through the labyrinth. Each frame Update reads the
 * joystick vector from LabyrinthControl, picks the dominant axis and calls a Move method.
 * TryChangeData checks the target cell and, as side effects, opens doors, collects lives or shows
 * a locked-gate hint. On success the Move method shifts the isHeroCurrentCell flag in
 * Labyrinth.LabLevelData and tweens the transform by StepColumn or StepRow. _isBusy blocks input
 * until the tween ends, and _isStopped blocks it after labyrinth completion, while an enemy hit is
 * being reset, or once the exit is reached. Init must run before the first move, because it
 * records the start cell and the grid bounds.
 */
using UnityEngine;
using System;
using System.Collections;
using DG.Tweening;
using DRARITEC.Audio;
using UnityDI;
using UnityDI.SceneObjectBinding;

namespace DRARITEC.DormeNo.Minigames
{
    public class HeroMovement : SceneObject
    {
        [Dependency]
        public ILabyrinthControl LabyrinthControl { get; set; }

        /// <summary>
        /// Latest joystick input, refreshed in Update; the Move helpers look only at its sign
        /// beyond a 0.1 dead zone.
        /// </summary>
        private Vector2 _movementVector;
        /// <summary>
        /// Set in MoveHero and cleared in the tween's OnComplete, so Update ignores input while a
        /// step is in progress.
        /// </summary>
        private bool _isBusy;
        /// <summary>
        /// Start cell given to Init, kept so ResetOnStart can send the hero back there after a hit.
        /// </summary>
        private int _startArrayPosX;
        private int _startArrayPosY;
        /// <summary>
        /// Current cell as the first LabLevelData index (column, growing rightward) and the second
        /// index (row, growing downward).
        /// </summary>
        private int _arrayPosX;
        private int _arrayPosY;

        /// <summary>
        /// Local position of the hero when Init ran; ResetOnStart snaps back to it.
        /// </summary>
        private float _startPosX;
        private float _startPosY;
        /// <summary>
        /// Target local position of the latest step, built by adding StepColumn/StepRow instead of
        /// reading the transform, so it runs ahead of the visible position during a tween.
        /// </summary>
        private float _currentPosX;
        private float _currentPosY;

        private bool _upLife;
        /// <summary>
        /// Highest valid grid indices, taken from the LabLevelData dimensions; TryChangeData
        /// bounds-checks against them.
        /// </summary>
        private int _maxX;
        private int _maxY;
        private Animator _amin;
        private bool _isStopped;

        private bool _isDragging;
        private Vector2 _startDragPosition;
        private Vector2 _currentDragPosition;

        /// <summary>
        /// Hint bubble whose children are indexed by gate id minus one; LockDoorAnimation shows it
        /// and every successful step hides it.
        /// </summary>
        [SerializeField] private GameObject _bubble;

        public bool InRespawn;

        public event Action OnHeroDie;

        [SerializeField] private DRARITEC.Audio.Sound _exitLevel = Sound.LabiryntExitGate;
        [SerializeField] private DRARITEC.Audio.Sound _helpTip = Sound.LabiryntHelpTip;
        [SerializeField] private DRARITEC.Audio.Sound _pickUp = Sound.LabiryntPickUp;
        [SerializeField] private DRARITEC.Audio.Sound _healthBreak = Sound.LabiryntHealthBreak;
        [SerializeField] private DRARITEC.Audio.Sound _healthRestore = Sound.LabiryntHealthRestore;

        /// <summary>
        /// Current step tween, killed by ResetOnStart so an unfinished step cannot move the hero
        /// away from the start cell.
        /// </summary>
        private Tweener _tweener;

        [Dependency] public Labyrinth Labyrinth { get; set; }

        public override void Awake()
        {
            base.Awake();
            // The handler unsubscribes itself, so it runs at most once per labyrinth completion.
            Labyrinth.Completed += LabyrinthOnCompleted;

            _amin = GetComponent<Animator>();
        }

        private void LabyrinthOnCompleted()
        {
            Labyrinth.Completed -= LabyrinthOnCompleted;
            // Blocks further input only; a step tween that is already running still finishes.
            _isStopped = true;
        }

        /// <summary>
        /// The transform must already sit on cell (posX, posY), because its current local position
        /// becomes the world match for that cell. Example: a 10x8 grid gives _maxX 9 and _maxY 7.
        /// </summary>
        public void Init(int posX, int posY)
        {
            _startArrayPosX = posX;
            _startArrayPosY = posY;
            _arrayPosX = posX;
            _arrayPosY = posY;
            _startPosX = gameObject.transform.localPosition.x;
            _startPosY = gameObject.transform.localPosition.y;
            _currentPosX = _startPosX;
            _currentPosY = _startPosY;
            _isBusy = false;

            _maxX = Labyrinth.LabLevelData.GetLength(0) - 1;
            _maxY = Labyrinth.LabLevelData.GetLength(1) - 1;
            // Each Move method later clears this flag on the old cell and sets it on the new one.
            Labyrinth.LabLevelData[_arrayPosX, _arrayPosY].isHeroCurrentCell = true;
        }

        /// <summary>
        /// Started by EnemyFighting. It stops input at once, cancels the running step, waits one
        /// second, moves the hero back to the start cell and then re-enables input.
        /// </summary>
        public IEnumerator ResetOnStart()
        {
            _isStopped = true;
            _tweener.Kill();

            yield return new WaitForSeconds(1f);

            // Z is forced to 0 because only x and y of the start position were stored.
            gameObject.transform.localPosition = new Vector3(_startPosX, _startPosY, 0);

            // Init is called again to restore grid coordinates and set the hero flag on the start
            // cell; the flag on the cell where the hit happened is cleared first.
            Labyrinth.LabLevelData[_arrayPosX, _arrayPosY].isHeroCurrentCell = false;
            Init(_startArrayPosX, _startArrayPosY);
            // Clears the fight flag that EnemyFighting set.
            _amin.SetBool("fight", false);
            _isStopped = false;
        }

        /// <summary>
        /// Steps one column in the direction of the input's x sign; an x within 0.1 of zero does
        /// nothing, and the Move result is ignored.
        /// </summary>
        private void MoveHorizontal(bool tryAnotherDirectionOnFail = true)
        {
            if (_movementVector.x > 0.1f)
            {
                MoveRight();
            }
            else if (_movementVector.x < -0.1f)
            {
                MoveLeft();
            }
        }

        /// <summary>
        /// A positive joystick y means up on screen, which lowers the grid row index in MoveUp.
        /// </summary>
        private void MoveVertical(bool tryAnotherDirectionOnFail = true)
        {
            if (_movementVector.y > 0.1f)
            {
                MoveUp();
            }
            else if (_movementVector.y < -0.1f)
            {
                MoveDown();
            }
        }

        /// <summary>
        /// Example: input (0.6, -0.7) has sqrMagnitude 0.85, which passes the 0.2 threshold;
        /// because |-0.7| &gt; |0.6| the vertical branch runs and MoveDown is called.
        /// </summary>
        public void Update()
        {
            if (_isStopped || _isBusy)
            {
                return;
            }

            _movementVector = LabyrinthControl.JoystickVector;
            // Dead zone: vectors shorter than about 0.447 (the square root of 0.2) are ignored.
            if (_movementVector.sqrMagnitude < 0.2f)
            {
                return;
            }

            // The dot products with the unit axes are just the y and x components; a tie goes to
            // the horizontal branch.
            var verticalDot = Vector3.Dot(_movementVector, Vector3.up);
            var horizontalDot = Vector3.Dot(_movementVector, Vector3.right);

            if (Mathf.Abs(verticalDot) > Mathf.Abs(horizontalDot))
            {
                MoveVertical();
            }
            else
            {
                MoveHorizontal();
            }
        }

        /// <summary>
        /// Tweens to the target over 0.4 s at constant speed. The grid index has already changed,
        /// so the exit check in OnComplete reads the new cell.
        /// </summary>
        private void MoveHero(float x, float y)
        {
            _isBusy = true;
            _tweener = transform.DOLocalMove(new Vector3(x, y), 0.4f)
                .SetEase(Ease.Linear)
                .OnComplete(() =>
                {
                    _isBusy = false;
                    if (Labyrinth.LabLevelData[_arrayPosX, _arrayPosY].IsExit)
                    {
                        // The exit is handled only after the tween ends, so the hero visibly
                        // reaches the exit before it disappears.
                        StartCoroutine(LevelDone());
                    }
                });
        }

        /// <summary>
        /// Plays the disappear animation and the exit sound and stops input; after one second
        /// Labyrinth is told to finish the level.
        /// </summary>
        private IEnumerator LevelDone()
        {
            _amin.SetBool("desapear", true);
            SoundExtensions.Play(_exitLevel);
            _isStopped = true;
            yield return new WaitForSeconds(1f);
            Labyrinth.LevelDone();
        }

        /// <summary>
        /// Every Move method follows the same order: validate with TryChangeData, clear the flag on
        /// the old cell, advance the index and the world target, set the flag on the new cell, then
        /// tween. The flag must be cleared before the index changes, or the wrong cell would keep
        /// it.
        /// </summary>
        private bool MoveRight()
        {
            if (TryChangeData(_arrayPosX, _arrayPosY, _arrayPosX + 1, _arrayPosY))
            {
                Labyrinth.LabLevelData[_arrayPosX, _arrayPosY].isHeroCurrentCell = false;
                _currentPosX = _currentPosX + Labyrinth.StepColumn;
                _arrayPosX = _arrayPosX + 1;
                Labyrinth.LabLevelData[_arrayPosX, _arrayPosY].isHeroCurrentCell = true;
                MoveHero(_currentPosX, _currentPosY);
                return true;
            }

            return false;
        }

        private bool MoveLeft()
        {
            if (TryChangeData(_arrayPosX, _arrayPosY, _arrayPosX - 1, _arrayPosY))
            {
                Labyrinth.LabLevelData[_arrayPosX, _arrayPosY].isHeroCurrentCell = false;
                _currentPosX = _currentPosX - Labyrinth.StepColumn;
                _arrayPosX = _arrayPosX - 1;
                Labyrinth.LabLevelData[_arrayPosX, _arrayPosY].isHeroCurrentCell = true;
                MoveHero(_currentPosX, _currentPosY);
                return true;
            }
            return false;
        }

        private bool MoveDown()
        {
            if (TryChangeData(_arrayPosX, _arrayPosY, _arrayPosX, _arrayPosY + 1))
            {
                Labyrinth.LabLevelData[_arrayPosX, _arrayPosY].isHeroCurrentCell = false;
                // Grid rows grow downward while local y grows upward, so moving down subtracts
                // StepRow.
                _currentPosY = _currentPosY - Labyrinth.StepRow;
                _arrayPosY = _arrayPosY + 1;
                Labyrinth.LabLevelData[_arrayPosX, _arrayPosY].isHeroCurrentCell = true;
                MoveHero(_currentPosX, _currentPosY);
                return true;
            }
            return false;
        }

        private bool MoveUp()
        {
            if (TryChangeData(_arrayPosX, _arrayPosY, _arrayPosX, _arrayPosY - 1))
            {
                Labyrinth.LabLevelData[_arrayPosX, _arrayPosY].isHeroCurrentCell = false;
                _currentPosY = _currentPosY + Labyrinth.StepRow;
                _arrayPosY = _arrayPosY - 1;
                Labyrinth.LabLevelData[_arrayPosX, _arrayPosY].isHeroCurrentCell = true;
                MoveHero(_currentPosX, _currentPosY);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true only when (x, y) lies inside the grid and its cell is free. A free target
        /// also triggers key and life pickup and hides the hint bubble. A blocked cell with GateId
        /// above 0 shows the locked-gate hint; any other blocked or out-of-range cell just returns
        /// false.
        /// </summary>
        private bool TryChangeData(int prevx,int prevy,int x, int y)
        {
            //Проверка Можно ли двигаться
            if (x >= 0 && x <= _maxX && y >= 0 && y <= _maxY)
            {
                if (Labyrinth.LabLevelData[x, y].IsFree)
                {
                    // Pickups run against the target cell before the Move method updates the
                    // hero's indices.
                    TryOpenDoor(x, y);
                    TryCheckLife(x, y);
                    _amin.SetBool("headrotation", false);
                    // Hides every hint child as well as the bubble, so the next LockDoorAnimation
                    // starts with only its own child visible.
                    for (int i = 0; i < _bubble.transform.childCount ; i++)
                    {
                        _bubble.transform.GetChild(i).gameObject.SetActive(false);
                    }
                    _bubble.SetActive(false);
                    return true;
                }
                if (Labyrinth.LabLevelData[x, y].GateId > 0)
                {
                    LockDoorAnimation(Labyrinth.LabLevelData[x, y].GateId);
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Adds one heart, plays the restore sound and clears IsLife so the same cell cannot give a
        /// life twice; the pickup object is removed through its Life component if it has one.
        /// </summary>
        private void TryCheckLife(int x, int y)
        {
            if (Labyrinth.LabLevelData[x, y].IsLife)
            {
                Labyrinth.ChangeHp(1);
                SoundExtensions.Play(_healthRestore);
                Labyrinth.LabLevelData[x, y].IsLife = false;
                Life life = Labyrinth.LabLevelData[x, y].CurrentObj.GetComponent<Life>();
                if (life)
                {
                    life.StartDestroy();
                }
            }
        }

        /// <summary>
        /// Ignored while _isStopped is set. ResetOnStart sets it before its first yield, so further
        /// contacts during the reset cost nothing.
        /// </summary>
        public void EnemyFighting()
        {
            if (_isStopped)
            {
                return;
            }

            // ChangeHp turns this into 0 while Labyrinth's immortality flag is set.
            Labyrinth.ChangeHp(-1);

            _amin.SetBool("fight", true);
            SoundExtensions.Play(_healthBreak);
            StartCoroutine(ResetOnStart());
            // Runs alongside the reset; WaitForSecondsRealtime makes the immortality window
            // independent of Time.timeScale.
            StartCoroutine(EnablePlayerImmortality());

        }

        private IEnumerator EnablePlayerImmortality()
        {
            Labyrinth.IsPlayerImmortal = true;
            yield return new WaitForSecondsRealtime(Labyrinth.PlayerImmortalityTime);
            Labyrinth.IsPlayerImmortal = false;
        }

        /// <summary>
        /// Shows the bubble child for the gate id; the help sound plays only when the bubble was
        /// hidden, so pushing against the same gate again stays silent. Example: GateId 2 activates
        /// child index 1.
        /// </summary>
        private void LockDoorAnimation(int id)
        {
            _amin.SetBool("headrotation",true);
            if (!_bubble.activeInHierarchy)
            {
                SoundExtensions.Play(_helpTip);
            }
            _bubble.SetActive(true);
            GameObject typeBabble = null;
            if (id - 1 >= 0)
            {
                typeBabble = _bubble.transform.GetChild(id - 1).gameObject;
            }
            if(typeBabble != null)
                typeBabble.SetActive(true);
        }

        /// <summary>
        /// When the target cell holds a key, scans the grid for the first cell whose GateId equals
        /// its KeyId, makes that cell free, clears both ids and starts the key's fly-to-gate
        /// effect. Scanning stops after the first match.
        /// </summary>
        private void TryOpenDoor(int x, int y)
        {
            if (Labyrinth.LabLevelData[x, y].KeyId > 0)
            {
                try
                {
                    GameObject keygo = Labyrinth.LabLevelData[x, y].CurrentObj;
                    GameObject gatego = null;
                    int rows = Labyrinth.LabLevelData.GetLength(0);
                    // Size of the second dimension, found by dividing the total cell count by the
                    // first dimension. Example: a 10x8 array has Length 80, so cols is 8.
                    int cols = Labyrinth.LabLevelData.Length / rows;
                    for (int row = 0; row < cols; row++)
                    {
                        for (int col = 0; col < rows; col++)
                        {
                            if (Labyrinth.LabLevelData[col, row].GateId == Labyrinth.LabLevelData[x, y].KeyId)
                            {
                                gatego = Labyrinth.LabLevelData[col, row].CurrentObj;
                                Labyrinth.LabLevelData[col, row].GateId = 0;
                                // With KeyId cleared, stepping onto this cell again does not
                                // repeat the door opening.
                                Labyrinth.LabLevelData[x, y].KeyId = 0;
                                Labyrinth.LabLevelData[col, row].IsFree = true;
                                if (keygo != null && gatego != null)
                                {
                                    StartDestroyObjects(keygo,gatego);
                                }
                                return;
                            }
                        }
                    } 
                }
                catch (Exception)
                {
                    // Exceptions from the scan or from starting the key effect end up here; grid
                    // changes made before the error are kept.
                    Debug.LogError("incorrect format key/gate");
                }
            }
        }

        /// <summary>
        /// Passes the gate to the key's StartKeyEffect, which moves the key onto the gate and later
        /// destroys both; the pickup sound plays at once.
        /// </summary>
        private void StartDestroyObjects(GameObject keyObj, GameObject gateObj)
        {
            Key key = keyObj.GetComponent<Key>();
            key.StartKeyEffect(gateObj);
            SoundExtensions.Play(_pickUp);
        }
    }
}
