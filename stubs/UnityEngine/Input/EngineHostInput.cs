// Engine stand-in: the host's pointer and key input (Tap, Drag, PressKey), sent through the event
// system's handlers the way a touch would be, and mirrored in Input.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        public static void PressKey(KeyCode key) { Input.PressKey(key); }

        public static void Tap(GameObject go) { Tap(go, 0f); }

        /// <summary>Pointer down on the object (held for holdSeconds of frames), up, and click.</summary>
        public static void Tap(GameObject go, float holdSeconds)
        {
            var position = ScreenPoint(go);
            var target = PointerTarget(go, position);
            var data = new PointerEventData(EventSystem.current) { position = position, pressPosition = position };
            Input.PointerDown(position);
            Press(target, data);
            if (go.GetComponent<Collider>() != null || go.GetComponent<Collider2D>() != null)
                go.SendMessage("OnMouseDown", null, SendMessageOptions.DontRequireReceiver);
            if (holdSeconds > 0f) RunSeconds(holdSeconds);
            Input.PointerUp(position);
            var pressed = data.pointerPress;
            if (pressed != null) EventSystem.ExecuteHierarchy<IPointerUpHandler>(pressed, h => h.OnPointerUp(data));
            if (pressed != null && pressed == EventSystem.HandlerOf<IPointerClickHandler>(target))
                EventSystem.ExecuteHierarchy<IPointerClickHandler>(pressed, h => h.OnPointerClick(data));
            data.pointerPress = null;
        }

        /// <summary>Pointer down on the object at from, begin drag, one drag step a frame to to, then up, drop on what is under to, end drag (the drag events go to the drag handler's object only).</summary>
        public static void Drag(GameObject go, Vector2 from, Vector2 to, int frames)
        {
            var target = PointerTarget(go, from);
            var data = new PointerEventData(EventSystem.current) { position = from, pressPosition = from };
            Input.PointerDown(from);
            Press(target, data);
            data.pointerDrag = EventSystem.HandlerOf<IDragHandler>(target);
            RunFrames(1);
            frames = Mathf.Max(1, frames);
            for (int i = 1; i <= frames; i++)
            {
                var position = Vector2.Lerp(from, to, (float)i / frames);
                data.delta = position - data.position;
                data.position = position;
                Input.PointerMove(position);
                if (data.pointerDrag != null)
                {
                    if (i == 1)
                    {
                        data.dragging = true;
                        EventSystem.Execute<IBeginDragHandler>(data.pointerDrag, h => h.OnBeginDrag(data));
                    }
                    EventSystem.Execute<IDragHandler>(data.pointerDrag, h => h.OnDrag(data));
                }
                RunFrames(1);
            }
            Input.PointerUp(to);
            if (data.pointerPress != null) EventSystem.ExecuteHierarchy<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
            if (data.pointerDrag != null)
            {
                var under = UnderPoint(to);
                if (under != null) EventSystem.ExecuteHierarchy<IDropHandler>(under, h => h.OnDrop(data));
                EventSystem.Execute<IEndDragHandler>(data.pointerDrag, h => h.OnEndDrag(data));
            }
            data.dragging = false;
            data.pointerDrag = null;
            data.pointerPress = null;
        }

        private static void Press(GameObject target, PointerEventData data)
        {
            var pressed = EventSystem.ExecuteHierarchy<IPointerDownHandler>(target, h => h.OnPointerDown(data));
            data.pointerPress = pressed ?? EventSystem.HandlerOf<IPointerClickHandler>(target);
        }

        /// <summary>A UI object's rect center (UI positions are pixels), else its position through the main camera.</summary>
        private static Vector2 ScreenPoint(GameObject go)
        {
            if (go.transform is RectTransform) return EventSystem.ScreenRect(go.transform).center;
            var camera = Camera.main;
            return camera != null ? (Vector2)camera.WorldToScreenPoint(go.transform.position) : (Vector2)go.transform.position;
        }

        /// <summary>The object itself when it or a parent handles pointer events, else the topmost UI object under the point that does.</summary>
        private static GameObject PointerTarget(GameObject go, Vector2 position)
        {
            if (EventSystem.HandlerOf<IEventSystemHandler>(go) != null) return go;
            foreach (var hit in HitsAt(position))
                if (EventSystem.HandlerOf<IEventSystemHandler>(hit.gameObject) != null) return hit.gameObject;
            return go;
        }

        private static GameObject UnderPoint(Vector2 position)
        {
            var hits = HitsAt(position);
            return hits.Count > 0 ? hits[0].gameObject : null;
        }

        private static List<RaycastResult> HitsAt(Vector2 position)
        {
            var hits = new List<RaycastResult>();
            EventSystem.current.RaycastAll(new PointerEventData(EventSystem.current) { position = position }, hits);
            return hits;
        }
    }
}
