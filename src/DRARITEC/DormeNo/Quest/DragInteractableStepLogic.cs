/*
 * Runs a quest step that completes when a drag object with the step's id is dropped on an accepted
 * target. RunStep finds each matching UserInputDragInteractiveObject in the loaded scene, enables
 * it and subscribes to Dropped, while an already completed step skips that and completes at once.
 * On an accepted drop the data is marked completed. Complete then unsubscribes, turns interaction
 * off and, with the flag, hides the objects before ending the observable kept in _observer.
 * Subclasses change the id, the hide flag and the drop test through the virtual members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityDI;

namespace DRARITEC.DormeNo.Quest
{
    /// <summary>
    /// Completes when an object with the step's id is dragged and dropped anywhere.
    /// </summary>
    public class DragInteractableStepLogic : IQuestStep, IDependent
    {
        private DragInteractableStep _data;
        private IObserver<Unit> _observer;
        private List<UserInputDragInteractiveObject> _dragInteractiveObjects;

        public virtual QuestStepData Data => _data;

        protected virtual SceneInteractiveObjects InteractiveObjectId => _data.InteractiveObject;

        protected virtual bool DisableGraphicsAfterInteraction => _data.DisableGraphicsAfterInteraction;

        public virtual void Init(QuestStepData data)
        {
            // The as cast gives null for data of any other type; subclasses override Init so that
            // their own data field is the one set.
            _data = data as DragInteractableStep;
        }

        public void OnInjected()
        {
        }

        /// <summary>
        /// Any drop target counts here.
        /// </summary>
        protected virtual bool IsDropTarget(UserInputInteractiveObject droppedOn)
        {
            return true;
        }

        public IObservable<Unit> RunStep()
        {
            return Observable.Create<Unit>(obs =>
            {
                _observer = obs;
                _dragInteractiveObjects = UnityEngine.Object.FindObjectsOfType<UserInputDragInteractiveObject>()
                    .Where(io => io.InteractiveObjectId == InteractiveObjectId).ToList();
                // A completed step still goes through Complete, so objects found again in a
                // reloaded scene lose interaction and, with the flag, their graphics, and no
                // Dropped handler is attached.
                if (Data.IsCompleted)
                {
                    Complete();
                }
                else
                {
                    foreach (var interactiveObject in _dragInteractiveObjects)
                    {
                        interactiveObject.Enable();
                        interactiveObject.EnableInteraction();
                        interactiveObject.Dropped += InteractiveObjectOnDropped;
                    }
                }

                return Disposable.Empty;
            });
        }

        private void InteractiveObjectOnDropped(UserInputInteractiveObject dropped, UserInputInteractiveObject droppedOn)
        {
            // A drop the subclass rejects leaves the handlers attached, so the player can try
            // again.
            if (!IsDropTarget(droppedOn))
            {
                return;
            }
            Data.IsCompleted = true;
            Complete();
        }

        private void Complete()
        {
            foreach (var interactiveObject in _dragInteractiveObjects)
            {
                interactiveObject.Dropped -= InteractiveObjectOnDropped;
                interactiveObject.DisableInteraction();
                if (DisableGraphicsAfterInteraction)
                {
                    interactiveObject.Disable();
                }
            }
            _observer.OnCompleted();
        }
    }
}
