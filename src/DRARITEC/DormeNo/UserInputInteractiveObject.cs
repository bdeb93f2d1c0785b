/*
 * Base for scene objects the user can interact with: it gates interaction through the required
 * collider, shows or hides an optional child named Ui with its helper components, and raises
 * pointer-exit and interaction events. Awake caches the collider and helpers, so it must have run
 * before the enable, disable or interaction methods.
 */
using System;
using System.Collections;
using Assets.Scripts.View;
using DRARITEC.Audio;
using UnityEngine;

namespace DRARITEC.DormeNo
{
    [RequireComponent(typeof(Collider))]
    public class UserInputInteractiveObject : VisualObject
    {
        [SerializeField]
        protected Sound _soundInteractive = Sound.None;

        public bool IsBlockingMovements = true;
        private Collider _collider;
        private UserActionUiHelper[] _uiHelpers;
        private Transform _ui;
        public event Action PointerExit;
        protected bool IsInteractionEnabled { get; private set; }
        protected bool IsEnabled { get; private set; }

        public override void Awake() {
            base.Awake();
            _collider = GetComponent<Collider>();

            _ui = transform.Find("Ui");
            if (_ui != null) {
                // Inactive helpers are included; without a Ui child the array stays null, which
                // HideUiHelpers checks for.
                _uiHelpers = _ui.GetComponentsInChildren<UserActionUiHelper>(true);
            }
        }

        public override void Start() {
            base.Start();

            if (_isInteractionsEnabledOnStart) {
                EnableInteraction();
            }

            // The collider is forced to act as a trigger whatever the scene set.
            GetComponent<Collider>().isTrigger = true;
        }

        public void EnableInteraction() {
            // The flag is set at once, but the collider turns on only after 0.8 seconds and only
            // if no DisableInteraction came in between.
            StartCoroutine(EnableInteractionCoroutine());
            IsInteractionEnabled = true;
        }

        /// <summary>
        /// Takes effect at once; a pending EnableInteractionCoroutine from an earlier call leaves
        /// the collider off.
        /// </summary>
        public void DisableInteraction() {
            IsInteractionEnabled = false;
            if (_collider != null) {
                _collider.enabled = false;
            }
        }

        public override void Enable() {
            // Repeated calls do nothing until Disable clears the flag, so helpers are shown once
            // per enable.
            if (IsEnabled) {
                return;
            }

            base.Enable();
            IsEnabled = true;
            if (_ui != null) {
                _ui.gameObject.SetActive(true);
                foreach (var uiHelper in _uiHelpers) {
                    uiHelper.Show();
                }
            }
        }

        private IEnumerator EnableInteractionCoroutine() {
            yield return new WaitForSeconds(0.8f);
            if (IsInteractionEnabled) {
                _collider.enabled = true;
            }
        }

        public virtual void DisableInteractionAndReset() {
        }

        public override void Disable() {
            // Has no guard, so each call runs the base step and hides the helpers before
            // deactivating the Ui child.
            base.Disable();
            IsEnabled = false;
            HideUiHelpers();
            DisableUiHelpers();
        }

        public void DisableUiHelpers() {
            if (_ui != null) {
                _ui.gameObject.SetActive(false);
            }
        }

        public void OnPointerExit() {
            PointerExit?.Invoke();
        }

        public void HideUiHelpers() {
            if (_uiHelpers == null) {
                return;
            }

            foreach (var uiHelper in _uiHelpers) {
                uiHelper.Hide();
            }
        }

        public event Action Interacted;

        protected void OnInteracted() {
            // The sound plays before any Interacted listener runs.
            _soundInteractive.Play(transform);
            Interacted?.Invoke();
        }
    }
}
