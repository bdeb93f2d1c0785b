// Engine stand-in: the object registry and the player loop (Awake/OnEnable/Start, the updates, OnGUI, coroutines, destroys).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal static class Engine
    {
        private static List<GameObject> _objects = new List<GameObject>();
        private static List<Object> _destroyQueue = new List<Object>();
        private static List<(Object obj, float at)> _timedDestroys = new List<(Object, float)>();
        internal static List<AsyncOperation> Operations = new List<AsyncOperation>();
        internal static int Deferred;
        internal static bool BuildingTemplate;
        internal static bool QuitRequested;

        internal static void Reset()
        {
            foreach (var g in _objects.ToArray()) MarkDestroyed(g);
            _objects = new List<GameObject>();
            _destroyQueue = new List<Object>();
            _timedDestroys = new List<(Object, float)>();
            Operations = new List<AsyncOperation>();
            Coroutines.All = new List<Coroutine>();
            Deferred = 0;
            BuildingTemplate = false;
            QuitRequested = false;
            Modules.Reset();
        }

        internal static void Register(GameObject go)
        {
            if (!go._template) _objects.Add(go);
        }

        internal static IEnumerable<GameObject> Objects() => _objects.Where(Object.Alive);
        internal static IEnumerable<GameObject> Roots() => Objects().Where(g => g.transform.parent == null);

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            if (typeof(GameObject).IsAssignableFrom(type))
                return Objects().Where(g => g.activeInHierarchy);
            return Objects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g._components)
                .Where(c => Object.Alive(c) && type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled));
        }

        // Brings every component of the object (and, if asked, of its children) to its due state:
        // Awake once active in hierarchy, then OnEnable/OnDisable as the live state changes.
        internal static void Refresh(GameObject go, bool children = true)
        {
            if (Deferred > 0 || go._template || !Object.Alive(go)) return;
            bool active = go.activeInHierarchy;
            foreach (var c in go._components.ToArray())
            {
                if (!Object.Alive(c)) continue;
                if (active && !c._awoken)
                {
                    c._awoken = true;
                    c.DoAwake();
                }
                bool want = go.activeInHierarchy && c.WantsLive && Object.Alive(c);
                if (want == c._live) continue;
                c._live = want;
                if (want) c.DoEnable();
                else
                {
                    c.DoDisable();
                    if (!go.activeInHierarchy && c is MonoBehaviour mb) Coroutines.Stop(mb, _ => true);
                }
            }
            if (children)
                foreach (var t in go.transform._children.ToArray()) Refresh(t.gameObject);
        }

        internal static void RefreshAll()
        {
            foreach (var g in Roots().ToArray()) Refresh(g);
        }

        internal static bool Destroying(Object obj) => _destroyQueue.Contains(obj);

        internal static void DestroyLater(Object obj, float delay)
        {
            if (!Object.Alive(obj)) return;
            if (delay > 0f) _timedDestroys.Add((obj, Time.time + delay));
            else if (obj is GameObject g && g._template || !(obj is GameObject || obj is Component)) DestroyNow(obj);
            else if (!_destroyQueue.Contains(obj)) _destroyQueue.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj)) return;
            switch (obj)
            {
                case GameObject go:
                    foreach (var t in go.transform._children.ToArray()) DestroyNow(t.gameObject);
                    foreach (var c in go._components.ToArray()) Dispose(c);
                    go.transform.DetachFromParent();
                    MarkDestroyed(go);
                    break;
                case Transform t:
                    Debug.LogError("Destroying the transform component is not allowed.");
                    break;
                case Component c:
                    Dispose(c);
                    c.gameObject._components.Remove(c);
                    break;
                default:
                    obj._destroyed = true;
                    break;
            }
        }

        private static void Dispose(Component c)
        {
            if (!Object.Alive(c)) return;
            if (c._live)
            {
                c._live = false;
                c.DoDisable();
            }
            if (c is MonoBehaviour mb)
            {
                Coroutines.Stop(mb, _ => true);
                Invoker.Cancel(mb, null);
            }
            if (c._awoken) c.DoDestroy();
            c._destroyed = true;
        }

        private static void MarkDestroyed(GameObject go)
        {
            go._destroyed = true;
            foreach (var c in go._components) c._destroyed = true;
            _objects.Remove(go);
        }

        // Destroys every scene object that is not kept across loads (scene change).
        internal static void ClearScene()
        {
            foreach (var g in Roots().Where(g => !g._dontDestroy).ToArray()) DestroyNow(g);
        }

        internal static IEnumerable<Component> Live() =>
            Objects().ToArray().SelectMany(g => g._components.ToArray()).Where(c => c._live && Object.Alive(c));

        internal static void Frame()
        {
            float dt = Time.FrameStep * Time.timeScale;
            Time.frameCount++;
            Time.unscaledDeltaTime = Time.FrameStep;
            Time.unscaledTime += Time.FrameStep;
            Time.deltaTime = dt;
            Time.time += dt;

            Modules.BeginFrame();
            foreach (var op in Operations.ToArray()) op.Step();
            foreach (var c in Live())
                if (!c._started)
                {
                    c._started = true;
                    c.DoStart();
                }
            // Unlike Unity, the number of fixed steps in one frame is not capped by
            // Time.maximumDeltaTime, so a large timeScale runs every step that is due.
            while (Time.timeScale > 0f && Time.fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                foreach (var c in Live()) if (c._started) c.DoFixedUpdate();
                Modules.FixedStep();
                Coroutines.Resume("fixed");
            }
            foreach (var c in Live()) if (c._started) c.DoUpdate();
            Invoker.Run();
            Coroutines.Resume("update");
            Modules.AfterUpdate();
            foreach (var c in Live()) if (c._started) c.DoLateUpdate();
            foreach (var c in Live()) if (c._started && c is MonoBehaviour) Messages.Send(c, "OnGUI");
            Coroutines.Resume("end");

            foreach (var (obj, at) in _timedDestroys.Where(d => d.at <= Time.time).ToArray())
            {
                _timedDestroys.Remove((obj, at));
                DestroyLater(obj, 0f);
            }
            var queue = _destroyQueue;
            _destroyQueue = new List<Object>();
            foreach (var obj in queue) DestroyNow(obj);
        }
    }
}
