/*
 * Runs a one-shot quest step. It finds each VisualObject with the data's id and enables or
 * disables it according to Enable. Then it marks the step completed and completes the observable
 * within the subscribe call.
 */
using System;
using System.Linq;
using UniRx;
using UnityDI;

namespace DRARITEC.DormeNo.Quest
{
    /// <summary>
    /// Applied again when the step is already completed, since a reloaded scene starts from its
    /// own state.
    /// </summary>
    public class EnableVisualObjectStepLogic : IQuestStep, IDependent
    {
        private EnableVisualObjectStep _data;

        public QuestStepData Data => _data;

        public void Init(QuestStepData data)
        {
            _data = data as EnableVisualObjectStep;
        }

        public void OnInjected()
        {
        }

        public IObservable<Unit> RunStep()
        {
            return Observable.Create<Unit>(obs =>
            {
                // The search runs when the step is subscribed, so only objects in the current
                // scene change; if none match, the step still completes.
                var targets = UnityEngine.Object.FindObjectsOfType<VisualObject>().Where(o => o.InteractiveObjectId == _data.VisualObjectId);
                foreach (var target in targets)
                {
                    if (_data.Enable)
                    {
                        target.Enable();
                    }
                    else
                    {
                        target.Disable();
                    }
                }
                _data.IsCompleted = true;
                obs.OnCompleted();

                return Disposable.Empty;
            });
        }
    }
}
