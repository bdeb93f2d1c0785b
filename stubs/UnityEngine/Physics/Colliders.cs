// Engine stand-in: colliders as axis-aligned boxes in world space (scale applied, rotation ignored), and rigidbodies.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        /// <summary>
        /// Computed even when the collider or its object is disabled, where Unity gives an empty
        /// box.
        /// </summary>
        public Bounds bounds => WorldBox(transform, LocalCenter, LocalSize);

        /// <summary>World box: the local center and size scaled by the transform's lossy scale.</summary>
        internal static Bounds WorldBox(Transform t, Vector3 center, Vector3 size)
        {
            var scale = t.lossyScale;
            size = Vector3.Scale(size, scale);
            return new Bounds(t.position + Vector3.Scale(center, scale), new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), Mathf.Abs(size.z)));
        }

        internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
        internal virtual Vector3 LocalSize { get { return Vector3.one; } }
        internal bool IsLive { get { return enabled && gameObject.activeInHierarchy; } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize { get { return size; } }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override Vector3 LocalCenter { get { return center; } }
        /// <summary>
        /// WorldBox stretches this per axis under non-uniform scale, while Unity scales a sphere's
        /// radius by the largest scale axis, keeping it round.
        /// </summary>
        internal override Vector3 LocalSize { get { return Vector3.one * (2 * radius); } }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize { get { return new Vector3(2 * radius, Mathf.Max(height, 2 * radius), 2 * radius); } }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public Bounds bounds => Collider.WorldBox(transform, offset, LocalSize);

        internal virtual Vector2 LocalSize { get { return Vector2.one; } }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 LocalSize { get { return size; } }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override Vector2 LocalSize { get { return Vector2.one * (2 * radius); } }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public bool isKinematic;
    }
}
