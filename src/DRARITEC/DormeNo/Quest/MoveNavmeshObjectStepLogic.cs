/*
 * Runs a quest step that walks one scene object to a target point and completes when it arrives.
 * RunStep returns at once for a completed step. Otherwise it picks the first VisualObject with the
 * id that has a NavmeshMovingObject, subscribes to TargetReached and starts the move. The arrival
 * handler unsubscribes, saves the object's state, marks the data completed and ends the observable
 * stored in _observer.
 */
using System;
using System.Linq;
using DRARITEC.Interactivity.Character;
using UniRx;
using UnityDI;

namespace DRARITEC.DormeNo.Quest
{
    /// <summary>
    /// The object is a visual object with a NavmeshMovingObject beside it. Its position is saved
    /// on arrival, so a completed step is not walked again.
    /// </summary>
    public class MoveNavmeshObjectStepLogic : IQuestStep, IDependent
    {
        private MoveNavmeshObjectStep _data;
        private IObserver<Unit> _observer;
        private VisualObject _visualObject;
        private NavmeshMovingObject _movingObject;

        public QuestStepData Data => _data;

        public void Init(QuestStepData data)
        {
            _data = data as MoveNavmeshObjectStep;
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
                    return Disposable.Empty;
                }

                _observer = obs;
                // FirstOrDefault takes only one object, so any further objects with the same id
                // are not moved.
                _visualObject = UnityEngine.Object.FindObjectsOfType<VisualObject>()
                    .FirstOrDefault(vo => vo.InteractiveObjectId == _data.ObjectToMove && vo.GetComponent<NavmeshMovingObject>() != null);
                // Without such an object the step stays pending.
                if (_visualObject != null)
                {
                    _movingObject = _visualObject.GetComponent<NavmeshMovingObject>();
                    _movingObject.TargetReached += MovingObjectOnTargetReached;
                    _movingObject.MoveToPosition(_data.TargetPosition);
                }

                return Disposable.Empty;
            });
        }

        private void MovingObjectOnTargetReached()
        {
            // Unsubscribing first keeps a later arrival of the same object from completing the
            // step a second time.
            _movingObject.TargetReached -= MovingObjectOnTargetReached;
            _visualObject.SaveState();
            _data.IsCompleted = true;
            _observer.OnCompleted();
        }
    }
}
