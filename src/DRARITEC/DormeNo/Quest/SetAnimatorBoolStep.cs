/*
 * Quest step that sets one bool parameter on every Animator found under each scene VisualObject
 * whose interactive id matches the step data, then completes synchronously. A completed step
 * applies the value again on each run unless SkipIfCompleted is true.
 */
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DRARITEC.DormeNo.Quest
{
  public class SetAnimatorBoolStep : QuestStepData
  {
    public SceneInteractiveObjects VisualObjectId { get; set; }
    public string VariableName { get; set; }
    public bool Value { get; set; }
    public bool SkipIfCompleted { get; set; }
  }
  public class SetAnimatorBoolStepLogic : IQuestStep
  {
    SetAnimatorBoolStep _data;
    public QuestStepData Data { get { return _data; } }
    public void Init(QuestStepData data)
    {
      _data = data as SetAnimatorBoolStep;
    }

    public IObservable<Unit> RunStep()
    {
      return Observable.Create<Unit>(obs =>
      {
        if (_data.IsCompleted && _data.SkipIfCompleted)
        {
          obs.OnCompleted();
        }
        else
        {
          var visualObjects =
            Object.FindObjectsOfType<VisualObject>().Where(visualObject => visualObject.InteractiveObjectId == _data.VisualObjectId);
          foreach (var visualObject in visualObjects)
          {
            // GetComponentsInChildren also includes an Animator on the VisualObject itself.
            var animators = visualObject.GetComponentsInChildren<Animator>();
            foreach (var animator in animators)
            {
              animator.SetBool(_data.VariableName, _data.Value);
            }
          }
          _data.IsCompleted = true;
          obs.OnCompleted();
        }

        return Disposable.Empty;
      });
    }
  }
}
