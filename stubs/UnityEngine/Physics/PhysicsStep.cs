// Engine stand-in: the physics step run after each FixedUpdate: rigidbody velocities move their
// transforms, then overlapping collider boxes raise OnTriggerEnter/Stay/Exit (3D: a pair where
// one is a trigger; 2D: a pair where one has a Rigidbody2D or is a trigger).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal static class PhysicsStep
    {
        private static HashSet<(Component, Component)> _touching = new HashSet<(Component, Component)>();

        internal static void Step(float deltaTime)
        {
            foreach (var rb in Object.FindObjectsOfType<Rigidbody>())
                if (!rb.isKinematic) rb.transform.position += rb.velocity * deltaTime;
            foreach (var rb in Object.FindObjectsOfType<Rigidbody2D>())
                if (!rb.isKinematic) rb.transform.position += (Vector3)(rb.velocity * deltaTime);

            var now = new HashSet<(Component, Component)>();
            var colliders = Object.FindObjectsOfType<Collider>().Where(c => c.IsLive).ToArray();
            for (int i = 0; i < colliders.Length; i++)
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    // Unlike Unity, which raises trigger messages only when one of the two
                    // colliders has a Rigidbody attached, a trigger pair here needs no Rigidbody.
                    if (a.gameObject != b.gameObject && (a.isTrigger || b.isTrigger) && a.bounds.Intersects(b.bounds))
                        now.Add((a, b));
                }
            var colliders2D = Object.FindObjectsOfType<Collider2D>();
            for (int i = 0; i < colliders2D.Length; i++)
                for (int j = i + 1; j < colliders2D.Length; j++)
                {
                    Collider2D a = colliders2D[i], b = colliders2D[j];
                    // A non-trigger pair with a Rigidbody2D gets OnTrigger…2D messages here, where
                    // Unity sends OnCollision…2D, and a trigger pair without any Rigidbody2D
                    // raises nothing in Unity but is reported here.
                    if (a.gameObject != b.gameObject && (a.isTrigger || b.isTrigger || HasBody(a) || HasBody(b)) && Overlap2D(a.bounds, b.bounds))
                        now.Add((a, b));
                }

            foreach (var pair in _touching.Where(p => !now.Contains(p)).ToArray()) Send(pair, "Exit");
            foreach (var pair in now) Send(pair, _touching.Contains(pair) ? "Stay" : "Enter");
            _touching = now;
        }

        private static bool HasBody(Collider2D c) { return c.GetComponentInParent<Rigidbody2D>() != null; }

        private static bool Overlap2D(Bounds a, Bounds b)
        {
            return a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y;
        }

        private static void Send((Component a, Component b) pair, string phase)
        {
            var message = "OnTrigger" + phase + (pair.a is Collider2D ? "2D" : "");
            if (Object.Alive(pair.a) && Object.Alive(pair.b.gameObject) && Object.Alive(pair.a.gameObject) && pair.a.gameObject.activeInHierarchy)
                pair.a.gameObject.SendMessage(message, pair.b, SendMessageOptions.DontRequireReceiver);
            if (Object.Alive(pair.b) && Object.Alive(pair.a.gameObject) && Object.Alive(pair.b.gameObject) && pair.b.gameObject.activeInHierarchy)
                pair.b.gameObject.SendMessage(message, pair.a, SendMessageOptions.DontRequireReceiver);
        }

        internal static void Reset() { _touching = new HashSet<(Component, Component)>(); }
    }
}
