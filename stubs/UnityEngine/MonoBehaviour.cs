// Engine stand-in: UnityEngine.MonoBehaviour (script messages found by reflection, coroutines, Invoke).
using System.Collections;
using System.Linq;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public bool useGUILayout { get; set; } = true;

        internal override void DoAwake() => Messages.Send(this, "Awake");
        internal override void DoEnable() => Messages.Send(this, "OnEnable");
        internal override void DoDisable() => Messages.Send(this, "OnDisable");
        internal override void DoDestroy() => Messages.Send(this, "OnDestroy");
        internal override void DoFixedUpdate() => Messages.Send(this, "FixedUpdate");
        internal override void DoUpdate() => Messages.Send(this, "Update");
        internal override void DoLateUpdate() => Messages.Send(this, "LateUpdate");
        internal override void DoMessage(string name, object arg) => Messages.Send(this, name, arg);
        internal override void DoStart()
        {
            if (Messages.Call(this, "Start", null) is IEnumerator routine) StartCoroutine(routine);
        }

        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var routine = Messages.Call(this, methodName, value) as IEnumerator;
            if (routine == null) return null;
            return gameObject.activeInHierarchy ? Coroutines.Start(this, routine, methodName) : StartCoroutine(routine);
        }

        public void StopCoroutine(Coroutine routine) => Coroutines.Stop(this, c => c == routine);
        public void StopCoroutine(IEnumerator routine) => Coroutines.Stop(this, c => c.Root == routine);
        public void StopCoroutine(string methodName) => Coroutines.Stop(this, c => c.MethodName == methodName);
        public void StopAllCoroutines() => Coroutines.Stop(this, c => true);

        public void Invoke(string methodName, float time) => Invoker.Add(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Invoker.Add(this, methodName, time, repeatRate);
        public void CancelInvoke() => Invoker.Cancel(this, null);
        public void CancelInvoke(string methodName) => Invoker.Cancel(this, methodName);
        public bool IsInvoking() => Invoker.IsInvoking(this, null);
        public bool IsInvoking(string methodName) => Invoker.IsInvoking(this, methodName);
    }
}
