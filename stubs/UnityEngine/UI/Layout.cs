// Engine stand-in: layout components and ScrollRect as plain data; only GridLayoutGroup places its children.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

        public Vector2 cellSize = new Vector2(100f, 100f);
        public Vector2 spacing;
        public Constraint constraint = Constraint.FixedColumnCount;
        public int constraintCount = 2;

        /// <summary>The layout pass (after this frame's Destroy calls): the active children row by row from the rect's upper left corner.</summary>
        protected virtual void LateUpdate()
        {
            var children = new System.Collections.Generic.List<Transform>();
            foreach (Transform child in transform) if (child.gameObject.activeSelf && !Engine.Destroying(child.gameObject)) children.Add(child);
            var columns = constraint == Constraint.FixedRowCount ? (children.Count + constraintCount - 1) / constraintCount : constraintCount;
            var rect = ((RectTransform)transform).rect;
            for (int i = 0; i < children.Count; i++)
            {
                var position = new Vector2(rect.xMin + (i % columns) * (cellSize.x + spacing.x) + cellSize.x / 2,
                    rect.yMax - (i / columns) * (cellSize.y + spacing.y) - cellSize.y / 2);
                children[i].localPosition = new Vector3(position.x, position.y, children[i].localPosition.z);
            }
        }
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
