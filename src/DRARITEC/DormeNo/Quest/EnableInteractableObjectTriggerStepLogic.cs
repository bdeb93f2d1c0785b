/*
 * Runs a one-shot quest step. It finds each SceneInteractiveZone with the data's id and turns its
 * interaction on or off according to Enable. Then it marks the step completed and completes the
 * observable, all within the subscribe call.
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
    public class EnableInteractableObjectTriggerStepLogic : IQuestStep, IDependent
    {
        private EnableInteractableObjectTriggerStep _data;

        public QuestStepData Data => _data;

        public void Init(QuestStepData data)
        {
            _data = data as EnableInteractableObjectTriggerStep;
        }

        public void OnInjected()
        {
        }

        public IObservable<Unit> RunStep()
        {
            return Observable.Create<Unit>(obs =>
            {
                // Zones are searched when the observable is subscribed, so only zones in the scene
                // loaded at that moment change; with no match the step still completes.
                var zones = UnityEngine.Object.FindObjectsOfType<SceneInteractiveZone>().Where(z => z.InteractiveObjectId == _data.InteractiveObjectId);
                foreach (var zone in zones)
                {
                    if (_data.Enable)
                    {
                        zone.EnableInteraction();
                    }
                    else
                    {
                        zone.DisableInteraction();
                    }
                }
                _data.IsCompleted = true;
                obs.OnCompleted();

                return Disposable.Empty;
            });
        }
    }
}
