/*
 * Passes a pointer press on this object to TutorialHelperClick subscribers, only while CanClick is
 * true.
 */
namespace DRARITEC.DormeNo.Minigames.Snakes
{
    using System;
    using UnityEngine;
    using UnityEngine.EventSystems;

    public class SnakesTutorialHelper : MonoBehaviour, IPointerDownHandler
    {
        public event Action TutorialHelperClick;

        public bool CanClick { get; set; }

        public void OnPointerDown(PointerEventData eventData)
        {
            // With no subscribers, the press is ignored.
            if (CanClick && TutorialHelperClick != null)
            {
                TutorialHelperClick();
            }
        }
    }
}
