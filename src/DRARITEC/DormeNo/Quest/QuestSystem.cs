/*
 * Runs a location's quest line as a chain of steps. Init builds PlayerPrefs key names from the
 * location name, then LoadQuests picks the quest data: saved progress, the main line, or a random
 * quest once a cooldown has passed. That data is deserialized into a list of step data.
 * RunLoadedQuests resolves a logic object for each step from the DI container and concatenates
 * their observables, so the steps run in order. When the chain completes, the line is marked
 * completed in PlayerPrefs and QuestSequenceCompleted is raised. Whether the previous sequence had
 * finished decides how a later Init switches over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRARITEC.Config;
using DRARITEC.Generic.Extensions;
using DRARITEC.DormeNo.UI;
using DRARITEC.TimeManagement;
using DRARITEC.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UniRx;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DRARITEC.DormeNo.Quest
{
  /// <summary>
  /// Init must run after the [Dependency] properties are injected, because LoadQuests reads
  /// RemoteConfigSystem and TimeProvider.
  /// </summary>
  public class QuestSystem : SceneObject
  {
    private const int _secondsToRandomQuest = 14400; //4 hours

    /// <summary>
    /// Quest lines for the current location as returned by the remote config. Index 0 is the main
    /// line and indices from 1 up are random quests, as LoadLocalQuestConfig picks them.
    /// </summary>
    private List<string> _currentLocationQuests;

    private string _currentLocationName;
    /// <summary>
    /// PlayerPrefs key for the saved in-progress line. For a location named Forest it is
    /// ForestQuests, and the completion flag key on the next line is ForestQuestsCompleted.
    /// </summary>
    private string _currentLocationQuestLine;
    private string _currentLocationMainQuestLineCompleted;
    /// <summary>
    /// Subscription to the running step chain, kept so it can be disposed before another chain
    /// starts.
    /// </summary>
    private IDisposable _disposableQuestsSequence;
    private IObservable<Unit> _currentSequence;

    private bool _isLastSequenceCompleted = true;

    /// <summary>
    /// Quest chosen last, compared in GetRandomQuest so the same random quest is not picked twice
    /// in a row.
    /// </summary>
    private string _currentRandomQuest = string.Empty;

    public int SecondsToRandomQuest { get { return _secondsToRandomQuest; } }

    [Dependency]
    public ICurrentTimeProvider TimeProvider { get; set; }

    [Dependency]
    public Container Container { get; set; }

    [Dependency]
    public RemoteConfigSystem RemoteConfigSystem { get; set; }

    [Dependency]
    public BaseUiController UiController { get; set; }
    public string CurrentLocationName { get { return _currentLocationName; } }

    public string LoadedLocationQuests { get; private set; }

    /// <summary>
    /// Deserialized steps of the active line. It is null until the first load, which Init uses to
    /// tell a first start from a location change.
    /// </summary>
    List<QuestStepData> _questsData;
    IObservable<Unit> _stepsSequence;

    /// <summary>
    /// Logic objects resolved for loaded steps, appended on every RunLoadedQuests call.
    /// </summary>
    List<IQuestStep> _steps = new List<IQuestStep>();

    /// <summary>
    /// Disposing stops the running chain so a new one can take over; with no chain yet it only logs
    /// a warning.
    /// </summary>
    private void ClearCurrentSequence()
    {
      if(_disposableQuestsSequence == null)
      {
        Debug.LogWarning("No current quest to dispose!");
        return;
      }
      _disposableQuestsSequence.Dispose();
    }

    /// <summary>
    /// With no quest data yet, it loads at once. If every current step is completed, it hides the
    /// NPC icon, stops the old chain and loads. Otherwise it stops and replaces the running chain,
    /// unless the last completed step is WaitForInterfaceIsLoaded.
    /// </summary>
    public void Init(string locationName)
    {
      _currentLocationName = locationName;
      LoadedLocationQuests = locationName;
      if (_questsData == null)
      {
        _currentLocationQuestLine = _currentLocationName + "Quests";
        _currentLocationMainQuestLineCompleted = _currentLocationQuestLine + "Completed";
        RunStepsForLocation();
      }
      else if (_questsData.All(q => q.IsCompleted))
      {
        _currentLocationQuestLine = _currentLocationName + "Quests";
        _currentLocationMainQuestLineCompleted = _currentLocationQuestLine + "Completed";
        CloseNpcWindow();
        ClearCurrentSequence();
        RunStepsForLocation();
      }
      else
      {
        var lastCompletedStep = _questsData.LastOrDefault(q => q.IsCompleted);
        if(lastCompletedStep is WaitForInterfaceIsLoaded)
        {
          // The switch waits for the running chain to finish. The key names still hold the old
          // location, so that completion writes its flag under the old keys. The handler then
          // removes itself, so it runs once.
          QuestSequenceCompleted += PreviousLocationQuestsCompleted;
          return;
        }
        _currentLocationQuestLine = _currentLocationName + "Quests";
        _currentLocationMainQuestLineCompleted = _currentLocationQuestLine + "Completed";
        ClearCurrentSequence();
        RunStepsForLocation();
      }
    }
    /// <summary>
    /// Suffix added to the location name to form the key of the last chosen random quest.
    /// </summary>
    private string _prevRandomQuestPrefsName = "_PrevRandomQuest";

    /// <summary>
    /// Raised when the concatenated chain completes or when ForceCompleteCurrentQuestLine is
    /// called.
    /// </summary>
    public event Action QuestSequenceCompleted;

    private void PreviousLocationQuestsCompleted()
    {
      _currentLocationQuestLine = _currentLocationName + "Quests";
      _currentLocationMainQuestLineCompleted = _currentLocationQuestLine + "Completed";
      QuestSequenceCompleted -= PreviousLocationQuestsCompleted;
      ClearCurrentSequence();
      RunStepsForLocation();
    }

    private void RunStepsForLocation()
    {
      LoadQuests();
    }

    private void CloseNpcWindow()
    {
      var gameplayInterface = UiController.OpenedInterface as GameplayInterface;
      if (gameplayInterface != null)
      {
        gameplayInterface.HideNpcIcon();
      }
    }

    /// <summary>
    /// Setting the completion flag and deleting the saved progress makes the next LoadQuests for
    /// this location take the random-quest branch rather than resume.
    /// </summary>
    private void OnQuestSequenceCompleted()
    {
      PlayerPrefs.SetInt(_currentLocationMainQuestLineCompleted, 1);
      PlayerPrefs.DeleteKey(_currentLocationQuestLine);
      _isLastSequenceCompleted = true;
      IAPLoggingHelper.LogIAPEvent(IAPGroups.Random_quest, _currentLocationName, _currentRandomQuest);
      CloseNpcWindow();

      if (QuestSequenceCompleted != null)
      {
        QuestSequenceCompleted();
      }
    }

    public void Run()
    {
      _stepsSequence.Subscribe();
    }

    /// <summary>
    /// Type names are embedded in the JSON, so each entry deserializes to its concrete step data
    /// subclass, which the type tests in RunLoadedQuests depend on.
    /// </summary>
    private List<QuestStepData> LoadQuestsFromSerializedState(string serializedQuests)
    {
      List<QuestStepData> result = JsonUtils.GetObjectFromJson<List<QuestStepData>>(serializedQuests,
        TypeNameHandling.Objects, new CamelCasePropertyNamesContractResolver());

      return result;
    }

    private void RunLoadedQuests()
    {
      if (_questsData == null)
      {
        return;
      }

      // Saves only when nothing is stored yet, so progress already saved under this key is not
      // overwritten.
      if (!PlayerPrefs.HasKey(_currentLocationQuestLine))
      {
        SaveQuests(_currentLocationQuestLine);
      }

      var steps = new List<IObservable<Unit>>();

      // Each step data type is matched to its logic class by an if/else chain where the first
      // matching test wins. Order matters wherever one step type derives from another.
      foreach (var q in _questsData)
      {
        IQuestStep step = null;
        if(q is UiActionStep)
        {
          step = Container.Resolve<UiActionStepLogic>();
        }
        else if(q is ClickInteractableStep)
        {
          step = Container.Resolve<ClickInteractableStepLogic>();
        }
        else if (q is SaveStep)
        {
          step = Container.Resolve<SaveStepLogic>();
        }
        else if (q is UiShowStep)
        {
          step = Container.Resolve<UiShowStepLogic>();
        }
        else if (q is ChangeObjectTransformStep)
        {
          step = Container.Resolve<ChangeObjectParentStepLogic>();
        }
        else if (q is WaitForMinigameToCompleteStep)
        {
          step = Container.Resolve<WaitForMinigameToCompleteStepLogic>();
        }
        else if (q is WaitForSceneIsLoaded)
        {
          step = Container.Resolve<WaitForSceneIsLoadedLogic>();
        }
        else if (q is OrderedClickInteractableStep)
        {
          step = Container.Resolve<OrderedClickInteractableStepLogic>();
        }
        else if (q is ExitFromLocationStep)
        {
          step = Container.Resolve<ExitFromLocationStepLogic>();
        }
        else if (q is WaitForInterfaceIsLoaded)
        {
          step = Container.Resolve<WaitForInterfaceIsLoadedLogic>();
        }
        else if (q is CloseWindowStep)
        {
          step = Container.Resolve<CloseWindowStepLogic>();
        }
        else if (q is WaitForBreafingIsHided)
        {
          step = Container.Resolve<WaitForBreafingIsHidedLogic>();
        }
        else if (q is DragInteractableStep)
        {
          step = Container.Resolve<DragInteractableStepLogic>();
        }
        else if (q is PressInteractableStep)
        {
          step = Container.Resolve<PressInteractableStepLogic>();
        }
        else if (q is DropInteractableStep)
        {
          step = Container.Resolve<DropInteractableStepLogic>();
        }
        else if (q is EnableVisualObjectStep)
        {
          step = Container.Resolve<EnableVisualObjectStepLogic>();
        }
        else if (q is RewardStep)
        {
          step = Container.Resolve<RewardStepLogic>();
        }
        else if (q is WaitForTriggerExit)
        {
          step = Container.Resolve<WaitForTriggerExitLogic>();
        }
        else if (q is WaitForTriggerEnter)
        {
          step = Container.Resolve<WaitForTriggerEnterLogic>();
        }
        else if (q is WaitForSecondsStep)
        {
          step = Container.Resolve<WaitForSecondsStepLogic>();
        }
        else if (q is WaitForCustomContentWindowClose)
        {
          step = Container.Resolve<WaitForCustomContentWindowCloseLogic>();
        }
        else if (q is WaitForWindowClose)
        {
          step = Container.Resolve<WaitForWindowCloseLogic>();
        }
        else if (q is SetMaterialStep)
        {
          step = Container.Resolve<SetMaterialStepLogic>();
        }
        else if (q is DragWithProgressStep)
        {
          step = Container.Resolve<DragWithProgressStepLogic>();
        }
        else if (q is SetAnimatorBoolStep)
        {
          step = Container.Resolve<SetAnimatorBoolStepLogic>();
        }
        else if (q is WaitForQuestSystemInitialized)
        {
          step = Container.Resolve<WaitForQuestSystemInitializedLogic>();
        }
        else if (q is ChangeActiveCharacterPositionStep)
        {
          step = Container.Resolve<ChangeActiveCharacterPositionStepLogic>();
        }
        else if (q is MoveNavmeshObjectStep)
        {
          step = Container.Resolve<MoveNavmeshObjectStepLogic>();
        }
        else if (q is StatisticStep)
        {
          step = Container.Resolve<StatisticStepLogic>();
        }
        else if (q is EnableInteractableObjectTriggerStep)
        {
          step = Container.Resolve<EnableInteractableObjectTriggerStepLogic>();
        }
        else if (q is ShowRatingStep)
        {
          step = Container.Resolve<ShowRatingLogic>();
        }
        else if (q is PlaySoundStep)
        {
          step = Container.Resolve<PlaySoundStepLogic>();
        }
        else if (q is EnergySwitchStep)
        {
          step = Container.Resolve<EnergySwitchStepLogic>();
        }
        else if (q is AttachActiveCharacterToObjectStep)
        {
          step = Container.Resolve<AttachActiveCharacterToObjectStepLogic>();
        }

        step.Init(q);
        _steps.Add(step);
        steps.Add(step.RunStep());
      }
      // Concat subscribes to each step's observable only after the previous one completes, so
      // steps follow list order.
      _currentSequence = Observable.Concat(steps);
      // DoOnCompleted runs the completion bookkeeping after the last step. AddTo ties the
      // subscription to this game object's lifetime.
      _disposableQuestsSequence = _currentSequence.DoOnCompleted(OnQuestSequenceCompleted).Subscribe().AddTo(gameObject);

      OnQuestSystemInitialized();
    }

    /// <summary>
    /// Runs the completion bookkeeping and raises the event without disposing the running chain.
    /// </summary>
    public void ForceCompleteCurrentQuestLine()
    {
      OnQuestSequenceCompleted();
    }

    public event Action QuestSystemInitialized;

    private void OnQuestSystemInitialized()
    {
      if (QuestSystemInitialized != null)
      {
        QuestSystemInitialized();
      }
    }

    /// <summary>
    /// If the draw equals the current quest, it redraws recursively until a different entry comes
    /// up. Example: Count 3 leaves indices 1 and 2, so a repeat of index 1 loops until index 2 is
    /// drawn. The result is stored as the previous random quest for the next session.
    /// </summary>
    private string GetRandomQuest(string randomQuest)
    {
      // With a single random quest (the main line is index 0) there is nothing else to pick.
      if (_currentRandomQuest.Equals(randomQuest) && _currentLocationQuests.Count > 2)
      {
        return GetRandomQuest(LoadLocalQuestConfig(true));
      }
      _currentRandomQuest = randomQuest;
      SavePreviousRandomQuestToPlayerPrefs(_currentRandomQuest);
      return _currentRandomQuest;
    }

    private void SavePreviousRandomQuestToPlayerPrefs(string previousRandomQuest)
    {
      PlayerPrefs.SetString(_currentLocationName + _prevRandomQuestPrefsName, previousRandomQuest);
      PlayerPrefs.Save();
    }

    private string GetPreviousRandomQuestFromPlayerPrefs()
    {
      if (PlayerPrefs.HasKey(_currentLocationName + _prevRandomQuestPrefsName))
      {
        return PlayerPrefs.GetString(_currentLocationName + _prevRandomQuestPrefsName);
      }
      return string.Empty;
    }

    /// <summary>
    /// Saved progress is resumed first. If there is none and the line is not completed, the main
    /// line at index 0 is loaded. A completed line gets a random quest only after
    /// SecondsToRandomQuest has passed since the last load.
    /// </summary>
    private void LoadQuests()
    {
      #region RemoteLoad
      Debug.Log("Persistent version");
      // The location name must match a Locations enum member, since Enum.Parse throws otherwise.
      _currentLocationQuests = RemoteConfigSystem.GetQuestsFromPersistent((Locations)Enum.Parse(typeof(Locations), _currentLocationName));
      var latLoadTimePrefs = _currentLocationQuestLine + "LastLoadTime";
      // On first visit the stored time is the start of the current day, so the cooldown counts
      // from then.
      if (!PlayerPrefs.HasKey(latLoadTimePrefs))
      {
        PlayerPrefs.SetString(latLoadTimePrefs, TimeProvider.CurrentTimeUtc.Date.ToString());
      }

      bool isCompale = PlayerPrefs.HasKey(_currentLocationMainQuestLineCompleted);
      if (PlayerPrefs.HasKey(_currentLocationQuestLine))
      {
        _questsData = LoadQuestsFromSerializedState(PlayerPrefs.GetString(_currentLocationQuestLine));
      }
      else if (!isCompale)
      {
        _questsData = LoadQuestsFromSerializedState(LoadLocalQuestConfig());
      }
      else
      {
        var latLoadTimeSTR = PlayerPrefs.GetString(latLoadTimePrefs);
        var latLoadTimeDateTime = DateTime.Parse(latLoadTimeSTR);
        // Example: a last load three hours ago gives 10800 seconds, below 14400, so no quest is
        // loaded and the NPC icon is hidden.
        if ((TimeProvider.CurrentTimeUtc - latLoadTimeDateTime).TotalSeconds < SecondsToRandomQuest)
        {
          CloseNpcWindow();
          return;
        }

        _currentRandomQuest = GetPreviousRandomQuestFromPlayerPrefs();
        var randomQuest = GetRandomQuest(LoadLocalQuestConfig(true));
        _questsData = LoadQuestsFromSerializedState(randomQuest);
      }
      #endregion
      // Every load that reaches here restamps the time, so the wait restarts from this load.
      PlayerPrefs.SetString(latLoadTimePrefs, TimeProvider.CurrentTimeUtc.ToString());
      RunLoadedQuests();
    }

    private string LoadLocalQuestConfig(bool isRandom = false, int questNumber = 0)
    {
      // The int overload of Random.Range excludes its upper bound, so a random pick covers indices
      // 1 to Count-1 and never the main line.
      int questNumberIndex = isRandom ? UnityEngine.Random.Range(1, _currentLocationQuests.Count) : questNumber;
      // An explicit positive number also records a name such as location + "RandomQuest" + 2 as
      // the current random quest.
      if(!isRandom && questNumber > 0)
      {
        _currentRandomQuest = _currentLocationName + "RandomQuest" + questNumberIndex;
      }
      
      return _currentLocationQuests[questNumberIndex];
    }

    /// <summary>
    /// The count includes the main line at index 0.
    /// </summary>
    public int GetNumberOfRandomQuests()
    {
      return _currentLocationQuests.Count;
    }
    /// <summary>
    /// Replaces the running chain with entry questNumber. RunLoadedQuests saves it under the
    /// location key only if no progress is stored there.
    /// </summary>
    public void ActivateRandomQuest(int questNumber)
    {
      ClearCurrentSequence();
      _questsData = LoadQuestsFromSerializedState(LoadLocalQuestConfig(false, questNumber));
      RunLoadedQuests();
    }

    /// <summary>
    /// The enum value's name plus "QuestsCompleted" forms the same key that Init builds from the
    /// location name.
    /// </summary>
    public bool IsAllQuestsCompleted(Locations location)
    {
      return PlayerPrefs.HasKey(location + "QuestsCompleted");
    }

    public bool HasActiveQuest()
    {
      // True when the loaded step list has entries.
      return !_questsData.IsEmpty();
    }

    public bool IsLocationVisited(Locations location)
    {
      // A location counts as visited if it has saved progress or a completion flag.
      return PlayerPrefs.HasKey(location + "Quests") || PlayerPrefs.HasKey(location + "QuestsCompleted");
    }

    public void SaveQuests(string questsName)
    {
      // Type names are written with each object so that LoadQuestsFromSerializedState can restore
      // the concrete step types.
      var data = JsonUtils.GetJsonString(_questsData, TypeNameHandling.Objects, new DictionaryFriendlyContractResolver());
      PlayerPrefs.SetString(questsName, data);
      PlayerPrefs.Save();
    }
  }
}
