/*
 * Runs a quest step that completes when objects with the step's id have been held for a total
 * time. RunStep finds the objects through FindObjects, enables them and hooks them with Watch; a
 * completed step completes at once. A press starts a per-frame subscription that adds deltaTime
 * divided by the required seconds to Progress, and a release disposes it. Complete runs once
 * Progress reaches 1. Subclasses replace the data, the object search and the events watched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityDI;
using UnityEngine;

namespace DRARITEC.DormeNo.Quest
{
    /// <summary>
    /// Progress grows every frame while an object with the step's id is held and stays when it is
    /// let go; the objects show it through their progress delegate.
    /// </summary>
    public class PressInteractableStepLogic : IQuestStep, IDependent
    {
        private PressInteractableStep _data;
        private IObserver<Unit> _observer;
        private List<UserInputReleaseInteractiveObject> _interactiveObjects;
        /// <summary>
        /// The per-frame subscription of the current hold, null while nothing is held.
        /// </summary>
        private IDisposable _holding;

        protected float Progress { get; private set; }

        public virtual QuestStepData Data => _data;

        protected virtual SceneInteractiveObjects InteractiveObjectId => _data.InteractableObjectId;

        protected virtual float SecondsToComplete => _data.SecondsToHold;

        protected virtual bool DisableAfterInteraction => _data.DisableAfterInteraction;

        public virtual void Init(QuestStepData data)
        {
            _data = data as PressInteractableStep;
        }

        public void OnInjected()
        {
        }

        protected virtual IEnumerable<UserInputReleaseInteractiveObject> FindObjects()
        {
            return UnityEngine.Object.FindObjectsOfType<UserInputReleaseInteractiveObject>();
        }

        /// <summary>
        /// Pressing starts the hold and releasing ends it.
        /// </summary>
        protected virtual void Watch(UserInputReleaseInteractiveObject interactiveObject, bool watch)
        {
            interactiveObject.SetProgressDelegate(() => Progress);
            interactiveObject.Pressed -= OnHoldStarted;
            interactiveObject.Released -= OnHoldEnded;
            if (watch)
            {
                interactiveObject.Pressed += OnHoldStarted;
                interactiveObject.Released += OnHoldEnded;
            }
        }

        public IObservable<Unit> RunStep()
        {
            return Observable.Create<Unit>(obs =>
            {
                _observer = obs;
                _interactiveObjects = FindObjects().Where(io => io.InteractiveObjectId == InteractiveObjectId).ToList();
                if (Data.IsCompleted)
                {
                    Complete();
                }
                else
                {
                    foreach (var interactiveObject in _interactiveObjects)
                    {
                        interactiveObject.Enable();
                        interactiveObject.EnableInteraction();
                        Watch(interactiveObject, true);
                    }
                }

                return Disposable.Empty;
            });
        }

        protected void OnHoldStarted(UserInputReleaseInteractiveObject interactiveObject)
        {
            // With zero or fewer seconds, AddProgress(1f) reaches 1 and completes the step within
            // the same press.
            if (SecondsToComplete <= 0)
            {
                AddProgress(1f);
            }
            else if (_holding == null)
            {
                // The null check keeps a second press, for example on another object with the same
                // id, from starting a second timer. With SecondsToHold 2 at 60 frames a second,
                // each frame adds about 0.0083, so 120 held frames fill the bar.
                _holding = Observable.EveryUpdate().Subscribe(_ => AddProgress(Time.deltaTime / SecondsToComplete));
            }
        }

        protected void OnHoldEnded(UserInputReleaseInteractiveObject interactiveObject)
        {
            if (_holding != null)
            {
                _holding.Dispose();
                _holding = null;
            }
        }

        private void AddProgress(float delta)
        {
            // Clamp01 keeps the value shown by the objects within 0..1 even when the last frame
            // overshoots.
            Progress = Mathf.Clamp01(Progress + delta);
            if (Progress >= 1f)
            {
                Data.IsCompleted = true;
                Complete();
            }
        }

        private void Complete()
        {
            // Stopping the timer first means no later frame adds progress after completion;
            // OnHoldEnded does not read its argument.
            OnHoldEnded(null);
            foreach (var interactiveObject in _interactiveObjects)
            {
                // Watch(false) still sets the progress delegate, so the objects keep reporting the
                // final Progress.
                Watch(interactiveObject, false);
                if (DisableAfterInteraction)
                {
                    interactiveObject.Disable();
                    interactiveObject.DisableInteraction();
                }
            }
            _observer.OnCompleted();
        }
    }
}
