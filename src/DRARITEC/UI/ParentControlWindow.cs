/*
 * A parental gate that asks the player to hold one of three shape buttons, chosen at random, for
 * longer than TIME_HOLD seconds, and reports the outcome through AgeConfirmed or AgeFaild when it
 * closes. Awake and Open pick the shape. Start subscribes the button down and up handlers, which
 * close the window on a wrong press or an early release. Close unsubscribes them and raises the
 * matching event.
 */
using System;
using DG.Tweening;
using Generic;
using UnityDI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using UnityUi.Localization;

namespace DRARITEC.UI {
    public class ParentControlWindow : Window, QuaroLor.IParentalControl {
        public event Action AgeConfirmed;
        public event Action AgeFaild;
        public bool IsAgeConfirmed { get; private set; }

        public ParentControlWindow() {
        }

        [SerializeField]
        protected Text _questionLabel;
        protected string _question;
        [SerializeField]
        private ButtonListener[] _buttonShape;
        private float _time;
        protected const float TIME_HOLD = 2f;
        private bool _isAgeConfirmed;

        public override void Awake() {
            base.Awake();
            // Random.Range over ints excludes 3, so the index is 0, 1 or 2. If it is 1, the label
            // uses key PARENTSCONTROL_SHAPE_1 with {n} replaced by 2, and only buttons whose name
            // contains 1 count as correct.
            this._question = Random.Range(0, 3).ToString();
            this._questionLabel.text = Localization.Get("PARENTSCONTROL_SHAPE_" + this._question).Replace("{n}", TIME_HOLD.ToString());
        }

        public override void Start() {
            base.Start();
            foreach (ButtonListener button in this._buttonShape) {
                button.BtnDown += OnPointerDown;
                button.BtnUp += OnPointerUp;
            }
        }

        public void OnPointerDown(PointerEventData eventData) {
            // A press on any button whose name lacks the chosen index closes the window as a
            // failure.
            if (!eventData.pointerPress.name.Contains(this._question)) {
                this.Close();
            } else {
                ButtonListener button = eventData.pointerPress.GetComponent<ButtonListener>();
                // Each down event adds one frame's deltaTime to the total, and confirmation needs
                // that total to pass 2 seconds.
                this._time += Time.deltaTime;

                if (this._time > TIME_HOLD) {
                    this._time = 0;
                    button.transform.DOScale(1f, 0.2f);
                    IsAgeConfirmed = true;
                    this.Close();
                }
            }
        }

        private void OnAgeFailed() {
            if (this.AgeFaild != null)
                this.AgeFaild();
        }

        private void OnAgeConfirmed() {
            if (this.AgeConfirmed != null)
                this.AgeConfirmed();
        }

        public void OnPointerUp(PointerEventData eventData) {
            // Releasing before the total reaches TIME_HOLD resets it and closes the window as a
            // failure.
            if (this._time < TIME_HOLD) {
                this._time = 0;
                this.Close();
            }
        }

        public override void Close() {
            foreach (ButtonListener button in this._buttonShape) {
                button.BtnDown -= OnPointerDown;
                button.BtnUp -= OnPointerUp;
            }
            ButtonListener.ResetButtonListener();

            // IsAgeConfirmed is never set back to false here, so after one success every later
            // Close raises AgeConfirmed.
            if (IsAgeConfirmed)
                OnAgeConfirmed();
            else
                OnAgeFailed();
            base.Close();
        }

        public override void Open() {
            this._question = Random.Range(0, 3).ToString();
            this._questionLabel.text = Localization.Get("PARENTSCONTROL_SHAPE_" + this._question).Replace("{n}", TIME_HOLD.ToString());
            base.Open();
        }

        public void ShowParentalControl()
        {
            this.Open();
        }
    }
}
