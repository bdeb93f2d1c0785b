/*
 * Quest step that saves quest progress the first time it runs: it marks itself completed, then
 * asks QuestSystem to save. Every run completes synchronously.
 */
using System;
using Newtonsoft.Json;
using UniRx;
using UnityDI;

namespace DRARITEC.DormeNo.Quest
{
  public class SaveStep : QuestStepData
  {
    [JsonIgnore]
    public string StepId { get { return "SaveStep"; } }
    public string LocationName;
  }
  public class SaveStepLogic : IQuestStep, IDependent
  {
    [Dependency]
    public QuestSystem QuestSystem { get; set; }
    SaveStep _data;
    public void Init(QuestStepData data)
    {
      _data = data as SaveStep;
    }
    public QuestStepData Data { get { return _data; } }
    public void OnInjected()
    {

    }

    public IObservable<Unit> RunStep()
    {
      return Observable.Create<Unit>(obs =>
      {
        if (!_data.IsCompleted)
        {
          _data.IsCompleted = true;
          // The save key is the location name plus "Quests", e.g. "Forest" becomes "ForestQuests".
          QuestSystem.SaveQuests(_data.LocationName + "Quests");
        }
        obs.OnCompleted();

        return Disposable.Empty;
      });
    }
  }
}
