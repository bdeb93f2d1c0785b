/*
 * Tracks pointer input on a snake head: pointer down stores the screen position in Movement, sets
 * IsDragging and raises PointerSet with true; drags keep updating Movement; pointer up clears
 * IsDragging and raises PointerSet with false.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace DRARITEC.DormeNo.Minigames.Snakes.Control
{
    public class SnakeHeadInput : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>
        /// When false, all three handlers return early, so IsDragging keeps whatever value it had,
        /// even if a press is already under way.
        /// </summary>
        public bool CanClick = true;

        public bool IsDragging { get; private set; }
        public Vector3 Movement { get; private set; }

        public event Action<bool> PointerSet;

        public void OnDrag(PointerEventData eventData)
        {
            if(!CanClick)
            {
                return;
            }
            Movement = eventData.position;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (!CanClick)
            {
                return;
            }
            Movement = eventData.position;
            IsDragging = true;
            PointerSet?.Invoke(IsDragging);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (!CanClick)
            {
                return;
            }
            IsDragging = false;
            PointerSet?.Invoke(IsDragging);
        }
    }
}
