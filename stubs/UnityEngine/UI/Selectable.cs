// Engine stand-in: Selectable, Button, Toggle and Slider: plain state plus their events firing.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Button and Toggle act on pointer clicks when active and interactable, as in Unity, but
    /// pointer down and up do nothing and Slider never resizes fillRect, where Unity updates
    /// visuals.
    /// </summary>
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public bool interactable = true;

        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }

        /// <summary>interactable, and no enclosing CanvasGroup turns interaction off.</summary>
        public virtual bool IsInteractable() => interactable && CanvasGroup.Allows(transform, g => g.interactable);
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        private bool _isOn;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn == value) return;
                _isOn = value;
                onValueChanged.Invoke(value);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        private float _value;

        public RectTransform fillRect;
        public float minValue;
        public float maxValue = 1f;
        public SliderEvent onValueChanged = new SliderEvent();

        public float value
        {
            get { return _value; }
            set
            {
                var v = Mathf.Clamp(value, minValue, maxValue);
                if (_value == v) return;
                _value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Dropdown : Selectable
    {
    }
}
