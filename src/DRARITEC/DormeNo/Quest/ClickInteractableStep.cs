/*
 * Quest step that waits for a number of clicks on interactive objects sharing one id. RunStep
 * gathers those objects and fixes the click target. It then subscribes to each object's Interacted
 * event and, where a SelfDestroy child exists, to its Destroying event. Each click raises the
 * shared counter. Once the counter reaches the target, the step unsubscribes from the remaining
 * objects and optionally disables them. It then marks itself completed and finishes the observer
 * stored by RunStep.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRARITEC.DormeNo.View;
using DRARITEC.UI;
using UniRx;
using UnityDI;
using UnityEngine;

namespace DRARITEC.DormeNo.Quest
{
    public class ClickInteractableStep : QuestStepData
    {
        public int NumberToComplete;
        public bool DisableAfterInteraction = true;
        public SceneInteractiveObjects InteractableObjectId { get; set; }
    }

    public class ClickInteractableStepLogic : IQuestStep, IDependent
    {
        [Dependency]
        public BaseUiController UiController { get; set; }

        [Dependency]
        public LocationView LocationView { get; set; }

        private int _numberToComplete;
        private IObserver<Unit> _observable;
        private List<UserInputClickInteractiveObject> _clickInteractiveObjects;
        /// <summary>
        /// One counter for all matching objects, so clicks on different objects add up together.
        /// </summary>
        private int _interactionsCounter;
        private ClickInteractableStep _data;

        public void OnInjected()
        {
        }

        public IObservable<Unit> RunStep()
        {
            return Observable.Create<Unit>(obs =>
            {
                var interactiveObjects = UnityEngine.Object.FindObjectsOfType<UserInputClickInteractiveObject>();
                _clickInteractiveObjects = interactiveObjects.Where(io => io.InteractiveObjectId == _data.InteractableObjectId).ToList();
                // A zero or negative NumberToComplete means "click every object". For example, 0
                // with 3 matches needs 3 clicks, while 2 with 3 matches needs only 2. With no
                // matches and 0, nothing is subscribed and completion can only come from the
                // already-completed branch.
                _numberToComplete = _data.NumberToComplete > 0 ? _data.NumberToComplete : _clickInteractiveObjects.Count;
                // Stored because completion happens later in the click handler, outside this
                // lambda.
                _observable = obs;
                if (_data.IsCompleted)
                {
                    // On replay of a finished step, the objects are put back into the disabled
                    // state they were left in.
                    if (_data.DisableAfterInteraction)
                        foreach (var interactiveObject in _clickInteractiveObjects)
                        {
                            interactiveObject.Disable();
                            interactiveObject.DisableInteraction();
                        }

                    obs.OnCompleted();
                }
                else
                {
                    foreach (var interactiveObject in _clickInteractiveObjects)
                    {
                        interactiveObject.Enable();
                        interactiveObject.EnableInteraction();
                        interactiveObject.Interacted += InteractiveObject_Interacted;
                        // The SelfDestroy may sit on a child, but the handler below looks for the
                        // click component on that child's own GameObject.
                        var destroyObj = interactiveObject.GetComponentInChildren<SelfDestroy>();
                        if (destroyObj != null)
                        {
                            destroyObj.Destroying += ObjectOnDestroying;
                        }
                    }
                }

                return Disposable.Empty;
            });
        }

        private void ObjectOnDestroying(SelfDestroy destroyingObject)
        {
            destroyingObject.Destroying -= ObjectOnDestroying;
            // Only when both components share a GameObject is the click subscription dropped and
            // the object removed from the list.
            var uiObject = destroyingObject.GetComponent<UserInputClickInteractiveObject>();
            if (uiObject != null)
            {
                uiObject.Interacted -= InteractiveObject_Interacted;
                _clickInteractiveObjects.Remove(uiObject);
            }
        }

        private void InteractiveObject_Interacted()
        {
            _interactionsCounter++;
            // ">=" also covers clicks arriving after the target is met in the same burst.
            if (_interactionsCounter >= _numberToComplete)
            {
                // Objects removed by destruction are no longer in the list, so only surviving ones
                // are unsubscribed and disabled.
                foreach (UserInputClickInteractiveObject interactiveObject in _clickInteractiveObjects)
                {
                    interactiveObject.Interacted -= InteractiveObject_Interacted;
                    if (_data.DisableAfterInteraction)
                    {
                        interactiveObject.Disable();
                        interactiveObject.DisableInteraction();
                    }
                }
                _data.IsCompleted = true;
                _observable.OnCompleted();
            }
        }

        public void Init(QuestStepData data)
        {
            _data = data as ClickInteractableStep;
        }

        public QuestStepData Data => _data;
    }
}
