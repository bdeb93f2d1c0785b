/*
 * Quest step that moves and rotates every VisualObject carrying a given id to a configured world
 * pose. The object's state is then saved once. A completed step is skipped when SkipIfCompleted is
 * set. Otherwise the pose is applied again on every run.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using UniRx;
using UnityDI;
using UnityEngine;


namespace DRARITEC.DormeNo.Quest
{
    public class ChangeObjectTransformStep : QuestStepData
    {
        public SceneInteractiveObjects ObjectToChange;
        public Vector3 NewPosition;
        public Vector3 NewEulerAngles;
        public bool SkipIfCompleted = true;

        /// <summary>
        /// JsonIgnore keeps this computed id out of the serialized step data.
        /// </summary>
        [JsonIgnore]
        public string StepId => "ChangeObjectTransformStep";
    }

    public class ChangeObjectParentStepLogic : IQuestStep, IDependent
    {
        private ChangeObjectTransformStep _data;

        public QuestStepData Data => _data;

        public void Init(QuestStepData data)
        {
            _data = data as ChangeObjectTransformStep;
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
                    if (_data.SkipIfCompleted)
                    {
                        obs.OnCompleted();
                        return Disposable.Empty;
                    }
                }

                var interactiveObjects = GameObject.FindObjectsOfType<VisualObject>();
                // All matches are moved, not just the first, since several scene objects can share
                // one id.
                var objectsToChange = interactiveObjects.Where(io => io.InteractiveObjectId == _data.ObjectToChange);

                foreach (var vo in objectsToChange)
                {
                    vo.transform.position = _data.NewPosition;
                    vo.transform.eulerAngles = _data.NewEulerAngles;
                    // The flag flips on the first match, so only that object calls SaveState.
                    // Later matches, and reruns of an already completed step, are moved without
                    // saving.
                    if (!_data.IsCompleted)
                    {
                        _data.IsCompleted = true;
                        vo.SaveState();
                    }
                }
                // Completes also when no scene object carries the id.
                obs.OnCompleted();

                return Disposable.Empty;
            });
        }
    }
}
