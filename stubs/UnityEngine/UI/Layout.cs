// Engine stand-in: layout components and ScrollRect as plain data; no layout pass runs.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public int constraintCount = 2;
    }

    public class LayoutElement : UIBehaviour
    {
        public float minWidth = -1f;
    }

    /// <summary>Dragging moves the content by the pointer delta along the allowed axes.</summary>
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public RectTransform content;
        public bool horizontal = true;
        public bool vertical = true;

        public virtual void OnBeginDrag(PointerEventData eventData) { }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (content == null) return;
            content.anchoredPosition += new Vector2(horizontal ? eventData.delta.x : 0f, vertical ? eventData.delta.y : 0f);
        }

        public virtual void OnEndDrag(PointerEventData eventData) { }
    }
}
