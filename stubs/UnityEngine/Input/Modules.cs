// Engine stand-in: the per-frame work of input, network, animation, navigation and physics, called by the player loop.
using UnityEngine.AI;
using UnityEngine.Networking;

namespace UnityEngine
{
    internal static class Modules
    {
        /// <summary>Frame start, before Start and the updates.</summary>
        internal static void BeginFrame()
        {
            Net.Pump();
            Input.BeginFrame();
        }

        /// <summary>After each FixedUpdate.</summary>
        internal static void FixedStep() { PhysicsStep.Step(Time.fixedDeltaTime); }

        /// <summary>After Update: animators advance, agents move.</summary>
        internal static void AfterUpdate()
        {
            foreach (var animator in Object.FindObjectsOfType<Animator>()) animator.Tick(Time.deltaTime, Time.unscaledDeltaTime);
            foreach (var agent in Object.FindObjectsOfType<NavMeshAgent>()) agent.Tick(Time.deltaTime);
        }

        internal static void Reset()
        {
            Net.Reset();
            Input.Reset();
            PhysicsStep.Reset();
            EventSystems.EventSystem.current = null;
        }
    }
}
