/*
 * A UI element that raises Interacted with itself and the pointer event on press. It does this
 * only while IsActive is true, and the owner sets that flag through the public property.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace DRARITEC.DormeNo.Minigames
{
    /// <summary>
    /// A control shown during a tutorial; only a press on an active one is reported.
    /// </summary>
    public class TutorialObject : MonoBehaviour, IPointerDownHandler
    {
        [SerializeField]
        private GameObject _highlight;

        public event Action<TutorialObject, PointerEventData> Interacted;

        public bool IsActive { get; set; }

        /// <summary>
        /// Only shows the object; IsActive and the highlight are unchanged, so presses are ignored
        /// until IsActive is set.
        /// </summary>
        public void Enable()
        {
            gameObject.SetActive(true);
        }

        public void Disable()
        {
            // Cleared here so that a later Enable starts inactive and unhighlighted.
            IsActive = false;
            _highlight.SetActive(false);
            gameObject.SetActive(false);
        }

        public void Highlight()
        {
            _highlight.SetActive(true);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // With no subscriber, the press is dropped even when the element is active.
            if (IsActive && Interacted != null)
            {
                Interacted(this, eventData);
            }
        }
    }
}
