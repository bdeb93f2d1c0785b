// Engine stand-in: ray casts against the world boxes of the enabled colliders.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 origin;
        public Vector3 direction;

        public Vector3 GetPoint(float distance) { return origin + direction * distance; }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public Vector3 normal;
        public float distance;
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            // Tests every layer, while Unity's default mask skips the Ignore Raycast layer.
            return Raycast(ray, out hitInfo, Mathf.Infinity, -1);
        }

        /// <summary>The nearest hit.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = RaycastAll(ray, maxDistance, layerMask).OrderBy(h => h.distance).FirstOrDefault();
            return hitInfo.collider != null;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction)
        {
            return RaycastAll(new Ray(origin, direction));
        }

        public static RaycastHit[] RaycastAll(Ray ray)
        {
            return RaycastAll(ray, Mathf.Infinity, -1);
        }

        /// <summary>Every live collider whose box the ray enters within maxDistance; boxes the ray starts inside are not hit.</summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.IsLive || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float distance;
                Vector3 normal;
                // Spheres and capsules are tested as their boxes, so the hit distance, point and
                // normal lie on the box, not on the round surface Unity uses.
                if (Enter(ray, c.bounds, out distance, out normal) && distance <= maxDistance)
                    hits.Add(new RaycastHit { collider = c, distance = distance, point = ray.GetPoint(distance), normal = normal });
            }
            return hits.ToArray();
        }

        /// <summary>Slab test: the distance where the ray enters the box, and the face normal there.</summary>
        private static bool Enter(Ray ray, Bounds box, out float distance, out Vector3 normal)
        {
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            normal = Vector3.zero;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = ray.origin[axis], d = ray.direction[axis], lo = box.min[axis], hi = box.max[axis];
                if (Mathf.Abs(d) < 1e-8f)
                {
                    if (o < lo || o > hi) { distance = 0; return false; }
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                if (t1 > t2) { var s = t1; t1 = t2; t2 = s; }
                if (t1 > tMin)
                {
                    tMin = t1;
                    normal = Vector3.zero;
                    normal[axis] = d > 0 ? -1f : 1f;
                }
                if (t2 < tMax) tMax = t2;
            }
            distance = tMin;
            return tMin >= 0f && tMin <= tMax;
        }
    }
}
