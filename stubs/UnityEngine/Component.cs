// Engine stand-in: UnityEngine.Component (a part of a GameObject; shares its name and tag).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        private GameObject _gameObject;

        internal virtual void Attach(GameObject go) => _gameObject = go;
        internal override Object NameHolder => (Object)_gameObject ?? this;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject?.transform;

        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentsInChildren<T>(includeInactive);
        public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) => _gameObject.GetComponentsInChildren(t, includeInactive);
        public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();

        // engine hooks for the player loop; MonoBehaviour turns them into the script messages
        internal virtual void DoAwake() { }
        internal virtual void DoEnable() { }
        internal virtual void DoDisable() { }
        internal virtual void DoStart() { }
        internal virtual void DoDestroy() { }
        internal virtual void DoFixedUpdate() { }
        internal virtual void DoUpdate() { }
        internal virtual void DoLateUpdate() { }

        internal bool _awoken;
        internal bool _started;
        internal bool _live;
        internal virtual bool WantsLive => true;
    }
}
