/*
 * Reports when the active character walks into or out of this object's trigger collider, through
 * the OnEnter and OnExit UnityEvents set in the inspector. An entering collider counts only if it
 * carries a CharacterView whose CharacterType matches GameModel.ActiveCharacter, so other
 * characters pass through without effect. EnableInteraction and DisableInteraction switch the
 * collider on and off. No trigger callbacks arrive while it is disabled.
 */
using System;
using DRARITEC.DormeNo.View;
using DRARITEC.Model;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using UnityEngine.Events;

namespace DRARITEC.DormeNo
{
    [RequireComponent(typeof (SphereCollider))]
    public class SceneInteractiveZone : SceneObject
    {
        private Collider _collider;
        public SceneInteractiveObjects InteractiveObjectId;
        public event Action Entered;
        public event Action Exit;
        
        public UnityEvent OnEnter = new UnityEvent();
        public UnityEvent OnExit = new UnityEvent();
        
        [Dependency]
        public GameModel GameModel { get; set; }

        private void OnEntered()
        {
            var handler = Entered;
            if (handler != null) handler();
        }

        private void OnExited()
        {
            var handler = Exit;
            if (handler != null) handler();
        }

        /// <summary>
        /// The collider is looked up on first use and cached, so either method can be called before
        /// Start. If no collider is found, the call does nothing.
        /// </summary>
        public void EnableInteraction()
        {
            if (_collider == null)
            {
                _collider = GetComponent<Collider>();
            }
            if (_collider != null)
            {
                _collider.enabled = true;
            }
        }

        public void DisableInteraction()
        {
            if (_collider == null)
            {
                _collider = GetComponent<Collider>();
            }
            if (_collider != null)
            {
                _collider.enabled = false;
            }
        }
        
        /// <summary>
        /// GameModel and its ActiveCharacter must be set before any trigger fires, because they are
        /// read here without a null check.
        /// </summary>
        public void OnTriggerEnter(Collider other)
        {
            CharacterView characterView = other.GetComponent<CharacterView>();
            if (characterView != null && characterView.CharacterType == GameModel.ActiveCharacter.CharacterType)
            {
                CharacterView character = other.GetComponent<CharacterView>();
                if (character != null)
                {
                    OnEnter.Invoke();
                }
            }
        }

        public void OnTriggerExit(Collider other)
        {
            CharacterView characterView = other.GetComponent<CharacterView>();
            if (characterView != null && characterView.CharacterType == GameModel.ActiveCharacter.CharacterType)
            {
                CharacterView character = other.GetComponent<CharacterView>();
                if (character != null)
                {
                    OnExit.Invoke();
                }
            }
        }

        private void Start()
        {
        }

        private void Update()
        {
        }
    }
}
