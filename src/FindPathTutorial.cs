/*
 * Runs the three-step tutorial of the path-finding minigame and remembers its completion in
 * PlayerPrefs. Initialize reads the repeat flag and minigame type from the game's settings and
 * must run before PlayNextStep. Each step blocks the game's UI, marks cells or places an arrow,
 * plays a localized voice line and unblocks the UI when that sound ends. Rotating a marked cell
 * removes its marker. CompleteTutorial writes the completion key unless the tutorial repeats, and
 * destroys any markers and arrow still shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using DG.Tweening;
using DRARITEC.DormeNo;
using DRARITEC.DormeNo.Minigames;
using DRARITEC.DormeNo.Minigames.FindPath;
using RotaryHeart.Lib.SerializableDictionary;
using UnityEngine;
using UnityEngine.UI;
using UnityUi.Localization;
using Random = System.Random;

[RequireComponent(typeof(FindPathGame))]
public class FindPathTutorial : MonoBehaviour, IMinigameTutorialController 
{
    [SerializeField] private string _tutorSound1 = "SND_FINDPATH_TUTOR_1";
    [SerializeField] private string _tutorSound2 = "SND_FINDPATH_TUTOR_2";
    [SerializeField] private string _tutorSound3 = "SND_FINDPATH_TUTOR_3";
    [SerializeField] private GameObject _tutorialTargetGameObject;
    [SerializeField] private GameObject _arrowGameObject;
    private GameObject _arrow;
    private List<GameObject> _tutorialTargets = new List<GameObject>();
    private Tweener _arrowTweener;
    /// <summary>
    /// The tutorial is shown when the settings ask to repeat it, or when no completion key exists
    /// yet for this minigame type. The key is the type's string form followed by
    /// "TutorialComplete".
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

    private const int StepCount = 3;
    private int _step = 0;
    private FindPathGame _gameCotroller;
    public bool Active() 
    {
        return ConfigValidate && !_complete;
    } 

    private bool _repeatTutorial;
    private MiniGame _minigameType;
    private bool _complete;

    public bool CanDo() 
    {
        return false;
    }

    public void CompleteTutorial() 
    {
        if (!_repeatTutorial) 
        {
            PlayerPrefs.SetInt(_minigameType + "TutorialComplete", 1);
        }

        _complete = true;
        if (_tutorialTargets.Count > 0)
        {
            foreach (var target in _tutorialTargets)
            {
                Destroy(target);
            }
        }

        if (_arrowTweener != null)
        {
            _arrowTweener.Kill();
        }
        
        if (_arrow != null)
        {
            Destroy(_arrow);
        }
    }

    public void Initialize(MinigameControllerBase controller)
    {
        // The cast throws InvalidCastException for any other controller type. The game used later
        // is read from this GameObject, which RequireComponent guarantees has one.
        var castedController = (FindPathGame) controller;

        var minigameSettinngs = castedController.CurrentMinigameSettings;
        
        _repeatTutorial = minigameSettinngs.RepeatTutorial;
        _minigameType = minigameSettinngs.MiniGameType;

        _gameCotroller = GetComponent<FindPathGame>();
    }

    public void PlayNextStep() 
    {
        // The guard still lets _step equal StepCount through, so a fourth call raises it to 4 and
        // matches no step; from then on, calls return at once.
        if (!Active() || _step > StepCount)
        {
            return;
        }

        _step++;

        if (_step == 1)
        {
            _gameCotroller.BlockUI(true);
            // Cells are looked up by their Number in the cell data, so the layout must contain
            // cells 3 and 4 for this step.
            var cell3 = _gameCotroller.CellsOnGamefield.FirstOrDefault(x => x.CellData.Number == 3);
            var cell4 = _gameCotroller.CellsOnGamefield.FirstOrDefault(x => x.CellData.Number == 4);

            // These handlers stay subscribed, so a later rotation of the same cell finds no marker
            // left.
            cell3.CellRotation += (cell) =>
            {
                DestroyTargetOnCell(cell3);
            };
            cell4.CellRotation += (cell) =>
            {
                DestroyTargetOnCell(cell4);
            };
            
            SpawnTargetOnCell(cell3);
            SpawnTargetOnCell(cell4);

            PlayTutorSound(_tutorSound1, () =>
            {
                _gameCotroller.BlockUI(false);
            });
        }

        if (_step == 2)
        {
            _gameCotroller.BlockUI(true);
            var cellToRotate = _gameCotroller.CellsOnGamefield.FirstOrDefault(x => x.CellData.Number == 7);
            SpawnTargetOnCell(cellToRotate);
            cellToRotate.CellRotation += (cell) =>
            {
                DestroyTargetOnCell(cellToRotate);
            };
            
            PlayTutorSound(_tutorSound2, () =>
            {
                _gameCotroller.BlockUI(false);
            });
        }

        if (_step == 3)
        {
            _gameCotroller.BlockUI(true);
            _arrow = _gameCotroller.SpawnObjectOnGameField(_arrowGameObject, _gameCotroller.ArrowPosition);
            _gameCotroller.StopTimer();
            // Rotating any cell on the field removes the arrow.
            foreach (var cell in _gameCotroller.CellsOnGamefield)
            {
                cell.CellRotation += (pathCell) =>
                {
                    _arrowTweener.Kill();
                    Destroy(_arrow);
                };
            }

            // The timer stopped above resumes only when the third voice line ends.
            PlayTutorSound(_tutorSound3, () =>
            {
                _gameCotroller.StartTimer();
                _gameCotroller.BlockUI(false);
            });
        }
    }

    private GameObject SpawnTargetOnCell(FindPathCell cell)
    {
        var instance = _gameCotroller.SpawnObjectOnGameField(_tutorialTargetGameObject, cell);
        _tutorialTargets.Add(instance);
        return instance;
    }

    /// <summary>
    /// The marker is found by an exact position match with the cell. With no match, FirstOrDefault
    /// yields null and the list is left unchanged.
    /// </summary>
    private void DestroyTargetOnCell(FindPathCell cell)
    {
        var target = _tutorialTargets.FirstOrDefault(x => x.transform.position == cell.transform.position);
        _tutorialTargets.Remove(target);
        Destroy(target);
    }

    /// <summary>
    /// The key is first resolved through Localization into a MasterAudio sound name. If nothing
    /// plays, the error is logged and the callback runs at once, so the step does not leave the UI
    /// blocked.
    /// </summary>
    private void PlayTutorSound(string localizationKey, Action onSoundEnds)
    {
        var soundName = Localization.Get(localizationKey);
        var sound = MasterAudio.PlaySound(soundName);
        if (sound == null) 
        {
            Debug.LogError($"Отсутсвует локализация звука тутора в миниигре Найди Путь");
            onSoundEnds?.Invoke();
            return;
        }

        sound.ActingVariation.SoundFinished += () => 
        {
            onSoundEnds?.Invoke();
        };
        
    }
}
