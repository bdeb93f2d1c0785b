// Engine stand-in: UnityEngine.MonoBehaviour (script messages found by reflection, coroutines, Invoke).
using System.Collections;
using System.Linq;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal override void DoAwake() => Messages.Send(this, "Awake");
        internal override void DoEnable() => Messages.Send(this, "OnEnable");
        internal override void DoDisable() => Messages.Send(this, "OnDisable");
        internal override void DoDestroy() => Messages.Send(this, "OnDestroy");
        internal override void DoFixedUpdate() => Messages.Send(this, "FixedUpdate");
        internal override void DoUpdate() => Messages.Send(this, "Update");
        internal override void DoLateUpdate() => Messages.Send(this, "LateUpdate");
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

        public void StopCoroutine(Coroutine routine) => Coroutines.Stop(this, c => c == routine);
        public void StopCoroutine(IEnumerator routine) => Coroutines.Stop(this, c => c.Root == routine);
        public void StopAllCoroutines() => Coroutines.Stop(this, c => true);

        public void InvokeRepeating(string methodName, float time, float repeatRate) => Invoker.Add(this, methodName, time, repeatRate);
    }
}
