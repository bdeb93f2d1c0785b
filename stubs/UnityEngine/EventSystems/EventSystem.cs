// Engine stand-in: the event system; RaycastAll is a plain rect test of the UI graphics under a screen point.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static EventSystem _current;

        public static EventSystem current
        {
            get
            {
                if (_current == null) _current = FindObjectOfType<EventSystem>();
                if (_current == null) _current = new GameObject("EventSystem").AddComponent<EventSystem>();
                return _current;
            }
            set { _current = value; }
        }

        /// <summary>Graphics whose screen rect holds the point, topmost (last drawn) first.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            var hits = new HashSet<Graphic>();
            var roots = new List<Transform>();
            foreach (var g in FindObjectsOfType<Graphic>())
            {
                if (!g.isActiveAndEnabled || !g.raycastTarget || !CanvasGroup.Allows(g.transform, c => c.blocksRaycasts)) continue;
                if (!ScreenRect(g.transform).Contains(eventData.position)) continue;
                hits.Add(g);
                var root = g.transform;
                while (root.parent != null) root = root.parent;
                if (!roots.Contains(root)) roots.Add(root);
            }
            var ordered = new List<RaycastResult>();
            foreach (var root in roots) Collect(root, hits, ordered, eventData.position);
            ordered.Reverse();
            raycastResults.AddRange(ordered);
        }

        private static void Collect(Transform t, HashSet<Graphic> hits, List<RaycastResult> into, Vector2 position)
        {
            foreach (var g in t.gameObject.GetComponents<Graphic>())
                if (hits.Contains(g)) into.Add(new RaycastResult { gameObject = g.gameObject, screenPosition = position });
            for (int i = 0; i < t.childCount; i++) Collect(t.GetChild(i), hits, into, position);
        }

        /// <summary>UI positions count as screen pixels: the rect around the pivot, scaled by the parents' scales.</summary>
        internal static Rect ScreenRect(Transform t)
        {
            var rt = t as RectTransform;
            if (rt == null) return new Rect(t.position.x, t.position.y, 0, 0);
            var scale = t.lossyScale;
            var r = rt.rect;
            return new Rect(t.position.x + r.x * scale.x, t.position.y + r.y * scale.y, r.width * scale.x, r.height * scale.y);
        }

        /// <summary>Calls the handlers of the first object from go up its parents that has an enabled one; returns that object.</summary>
        internal static GameObject ExecuteHierarchy<T>(GameObject go, System.Action<T> call) where T : class, IEventSystemHandler
        {
            var target = HandlerOf<T>(go);
            if (target != null) Execute(target, call);
            return target;
        }

        /// <summary>Calls the enabled handlers on the object itself, none on its parents.</summary>
        internal static void Execute<T>(GameObject go, System.Action<T> call) where T : class, IEventSystemHandler
        {
            foreach (var h in Handlers<T>(go)) call(h);
        }

        internal static GameObject HandlerOf<T>(GameObject go) where T : class, IEventSystemHandler
        {
            for (var t = go != null ? go.transform : null; t != null; t = t.parent)
                if (Handlers<T>(t.gameObject).Length > 0) return t.gameObject;
            return null;
        }

        // the enabled handlers on the object itself
        private static T[] Handlers<T>(GameObject go) where T : class, IEventSystemHandler =>
            System.Array.FindAll(go.GetComponents<T>(), h => !(h is Behaviour b) || b.isActiveAndEnabled);
    }
}
