/*
 * Runs a quest step that completes when the listed objects are clicked in order. RunStep finds
 * each UserInputClickInteractiveObject whose id is in the list, enables it and subscribes to
 * Clicked; a completed step goes straight to Complete. _nextIndex counts how many leading ids have
 * matched so far. The click handler advances or resets it until it reaches the list's length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityDI;

namespace DRARITEC.DormeNo.Quest
{
    /// <summary>
    /// Every listed object can be clicked at once; a click out of order starts the sequence over.
    /// </summary>
    public class OrderedClickInteractableStepLogic : IQuestStep, IDependent
    {
        private OrderedClickInteractableStep _data;
        private IObserver<Unit> _observer;
        private List<UserInputClickInteractiveObject> _clickInteractiveObjects;
        private int _nextIndex;

        public QuestStepData Data => _data;

        public void Init(QuestStepData data)
        {
            _data = data as OrderedClickInteractableStep;
        }

        public void OnInjected()
        {
        }

        public IObservable<Unit> RunStep()
        {
            return Observable.Create<Unit>(obs =>
            {
                _observer = obs;
                _clickInteractiveObjects = UnityEngine.Object.FindObjectsOfType<UserInputClickInteractiveObject>()
                    .Where(io => _data.InteractableObjectIds.Contains(io.InteractiveObjectId)).ToList();
                if (_data.IsCompleted)
                {
                    Complete();
                }
                else
                {
                    foreach (var interactiveObject in _clickInteractiveObjects)
                    {
                        interactiveObject.Enable();
                        interactiveObject.EnableInteraction();
                        interactiveObject.Clicked += InteractiveObjectOnClicked;
                    }
                }

                return Disposable.Empty;
            });
        }

        private void InteractiveObjectOnClicked(UserInputClickInteractiveObject clicked)
        {
            // A click on the expected id advances one place; with the list A, B, C, clicks on A
            // then B give 2, and C then gives 3 and completes.
            if (clicked.InteractiveObjectId == _data.InteractableObjectIds[_nextIndex])
            {
                _nextIndex++;
            }
            else
            {
                // A wrong click restarts the count, but a click on the first id counts as the
                // first match: with A, B, C, clicks on A then A leave 1, not 0.
                _nextIndex = clicked.InteractiveObjectId == _data.InteractableObjectIds[0] ? 1 : 0;
            }

            if (_nextIndex >= _data.InteractableObjectIds.Count)
            {
                _data.IsCompleted = true;
                Complete();
            }
        }

        private void Complete()
        {
            foreach (var interactiveObject in _clickInteractiveObjects)
            {
                interactiveObject.Clicked -= InteractiveObjectOnClicked;
                // Without the flag the objects stay enabled and interactive but no longer drive
                // the step.
                if (_data.DisableAfterInteraction)
                {
                    interactiveObject.Disable();
                    interactiveObject.DisableInteraction();
                }
            }
            _observer.OnCompleted();
        }
    }
}
