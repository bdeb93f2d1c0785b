/*
 * Defines scene objects the player can click or drag, built on UserInputInteractiveObject. A click
 * plays a sound, raises Clicked and reports an interaction when interaction is enabled, with the
 * inspector UnityEvent invoked regardless; the progress variant instead counts clicks toward a bar
 * that drains over time and reports the interaction once it fills. The drag variant is driven from
 * outside through OnDragStarted, OnDragged and OnDropped, can move its own transform with the
 * pointer, and shows a delegate-supplied progress value on an optional slider.
 */
using System;
using System.Collections;
using DRARITEC.Audio;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DRARITEC.DormeNo
{
    public class UserInputClickInteractiveObject : UserInputInteractiveObject
    {
        [SerializeField] protected UnityEvent clickEvents;

        public event Action<UserInputClickInteractiveObject> Clicked;

        private void OnClicked()
        {
            _soundInteractive.Play(transform);
            if (Clicked != null) Clicked(this);
        }

        public virtual void ClickInteractiveObject()
        {
            if (IsInteractionEnabled)
            {
                OnClicked();
                OnInteracted();
            }
            clickEvents.Invoke();
        }

    }

    public class UserInputClickWithProgressInteractiveObject : UserInputClickInteractiveObject
    {
        /// <summary>
        /// Seconds between drain steps; each step subtracts _regressStep from Progress.
        /// </summary>
        [SerializeField] private float _regressStepPeriod = 1f;
        [SerializeField] private float _progressStep;
        [SerializeField] private float _regressStep;
        [SerializeField] private Sound _stepSound = Sound.None;

        private Slider _slider;
        protected float Progress { get; private set; }        

        private Coroutine _regressionCoroutine;

        public override void Enable()
        {
            base.Enable();
            _slider = GetComponentInChildren<Slider>(true);
            // Each Enable restarts the coroutine. Draining stops once Progress reaches 1.
            if (_regressionCoroutine != null) StopCoroutine(_regressionCoroutine);
            _regressionCoroutine = StartCoroutine(RegressionCoroutine());
        }

        /// <summary>
        /// Example: with _regressStep 0.1 and a period of 1 s, Progress 0.5 falls to 0.4, 0.3 and
        /// so on once per second, clamped at 0; the loop exits only when clicks push Progress to 1
        /// or more.
        /// </summary>
        IEnumerator RegressionCoroutine()
        {
            while (Progress < 1f)
            {
                Progress = Mathf.Clamp01(Progress - _regressStep);
                yield return new WaitForSeconds(_regressStepPeriod);
            }
        }

        public void Update()
        {
            if (_slider != null)
            {
                _slider.value = Progress;
            }
        }

        /// <summary>
        /// Replaces the base click entirely, so it neither checks IsInteractionEnabled nor raises
        /// Clicked. Example: with _progressStep 0.25 and no drain, the fourth click reaches 1 and
        /// calls OnInteracted and DisableUiHelpers; the sum is not clamped and can exceed 1.
        /// </summary>
        public override void ClickInteractiveObject()
        {
            clickEvents.Invoke();
            _stepSound.Play(transform);

            Progress += _progressStep;
            if (Progress >= 1f)
            {
                OnInteracted();
                DisableUiHelpers();
            }
        }
    }

    public class UserInputDragInteractiveObject : UserInputReleaseInteractiveObject
    {
        public event Action<UserInputDragInteractiveObject, Vector2> Dragged;
        public event Action<UserInputDragInteractiveObject> DragStarted;
        public event Action<UserInputInteractiveObject, UserInputInteractiveObject> Dropped;

        public void SetProgressDelegate(Func<float> func)
        {
            GetProgress = func;
        }

        [UnityDI.Dependency]
        public Camera Camera { get; set; }

        [SerializeField] private bool _dragObjectGraphics;

        [Tooltip("Включает бесконечный проигрыш звука при удержании пальца на объекте")]
        [SerializeField] private bool _endlessDragSound;

        [SerializeField] private Slider _slider;
        Func<float> GetProgress;
        public UnityEvent OnDragActions, DropActions;

        /// <summary>
        /// -1 signals that no delegate has been set through SetProgressDelegate; Update passes the
        /// value to the slider as given.
        /// </summary>
        public float Progress { get { return GetProgress == null ? -1 : GetProgress(); } }

        public void OnDropped(UserInputInteractiveObject droppedOn)
        {
            if (_dragObjectGraphics)
            {
                // When the object's own graphics are dragged, it snaps to the drop target's
                // position.
                transform.position = droppedOn.transform.position;
            }
            DropActions.Invoke();
            if (Dropped != null)
                Dropped(this, droppedOn);
        }

        public void OnDragStarted()
        {
            if (!IsInteractionEnabled)
            {
                return;
            }
            if (!_endlessDragSound)
            {
                _soundInteractive.Play(transform);
            }
            OnDragActions.Invoke();
            if (DragStarted != null)
                DragStarted(this);

        }

        public void Update()
        {
            if (_slider != null)
            {
                _slider.value = Progress;
            }
        }

        public void OnDragged(Vector2 pos, bool isDragging)
        {
            if (!IsInteractionEnabled)
            {
                return;
            }

            // In endless mode the sound follows each drag update, playing while isDragging and
            // stopping otherwise, instead of playing once at drag start.
            if (_endlessDragSound)
            {
                if (isDragging)
                {
                    _soundInteractive.Play(transform);
                }
                else
                {
                    _soundInteractive.Stop();
                }
            }

            if (Dragged != null) Dragged(this, pos);

            if (_dragObjectGraphics)
            {
                // The z of 3 places the object 3 world units in front of the camera, under the
                // pointer.
                var newPos = Camera.ScreenToWorldPoint(new Vector3(pos.x, pos.y, 3));
                transform.position = newPos;
            }
        }
    }
}
