/*
 * Quest step that switches matching scene VisualObjects between their highlighted and normal
 * materials once, then completes synchronously. A completed step finishes without touching the
 * scene.
 */
using System;
using System.Linq;
using UniRx;
using UnityDI;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DRARITEC.DormeNo.Quest
{
  public class SetMaterialStep : QuestStepData
  {
    public SceneInteractiveObjects VisualObjectId;
    public string MaterialPostfix;
  }
  public class SetMaterialStepLogic : IQuestStep, IDependent
  {
    SetMaterialStep _data;
    public QuestStepData Data { get { return _data; } }
    public void Init(QuestStepData data)
    {
      _data = data as SetMaterialStep;
    }
    public void OnInjected()
    {

    }
    public IObservable<Unit> RunStep()
    {
      return Observable.Create<Unit>(obs =>
      {
        if (_data.IsCompleted)
        {
          obs.OnCompleted();
        }
        else
        {
          // Where is lazy, so the scene search runs inside whichever single loop below enumerates
          // it.
          var targets = Object.FindObjectsOfType<VisualObject>().Where(o => o.InteractiveObjectId == _data.VisualObjectId);
          // Any postfix containing "Outline", e.g. "RedOutline", selects the highlighted material;
          // any other text, including an empty string, selects the normal one.
          if (_data.MaterialPostfix.Contains("Outline"))
          {
            foreach (var target in targets)
            {
              target.SetHighlightedMaterial();
            }
          }
          else
          {
            foreach (var target in targets)
            {
              target.SetNormalMaterial();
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
