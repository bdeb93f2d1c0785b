/*
 * Classifies each trigger contact between the character's capsule and another collider into a
 * three-axis CollisionType and raises it through OnCollisionEnter, while trigger exits pass
 * straight to OnCollisionExit. Each axis compares the other collider's world bounds with the
 * capsule's centre using a tolerance. Awake caches the capsule that every trigger call reads.
 */
using System;
using UnityEngine;

namespace DRARITEC.DormeNo.Minigames
{
    public class CollisionChar : MonoBehaviour
    {
        /// <summary>
        /// Only the z component is read. It is clamped to plus or minus the capsule radius and used
        /// as the tolerance for both horizontal checks.
        /// </summary>
        [SerializeField]
        private Vector3   _stumbleTolerance;
        private CapsuleCollider _charBounds;

        public event Action<CollisionType, Collider> OnCollisionEnter;
        public event Action<Collider>        OnCollisionExit;

        private void Awake()
        {
            _charBounds = GetComponent<CapsuleCollider>();
        }

        private void OnTriggerEnter(Collider other)
        {
            var pb = _charBounds.bounds;
            var ob = other.bounds;
            var r  = _charBounds.radius;
            var h  = _charBounds.height;

            XCollisionType x = GetWidthCollisionType(pb, ob, Mathf.Clamp(_stumbleTolerance.z, -r, r));
            // The height tolerance is a sixth of the capsule's bounds height, e.g. 0.3 for a
            // height of 1.8.
            YCollisionType y = GetHeightCollisionType(_charBounds, other, pb.size.y / 6f);
            ZCollisionType z = GetZCollisionType(pb, ob, Mathf.Clamp(_stumbleTolerance.z, -r, r));

            var result = new CollisionType(x, y, z, other);
            OnCollisionEnter?.Invoke(result, other);
        }

        private void OnTriggerExit(Collider other)
        {
            OnCollisionExit?.Invoke(other);
        }

        #region Collision calculate
        /// <summary>
        /// Works along world z. It returns LeftHit when the other collider's near edge plus
        /// tolerance is at or beyond the capsule centre, RightHit when its far edge minus tolerance
        /// is at or before it, and Straight otherwise. E.g. centre 0, tolerance 0.2 and a collider
        /// spanning 0.5 to 1.5 give 0.7 &gt;= 0, so LeftHit.
        /// </summary>
        private static XCollisionType GetWidthCollisionType(Bounds pb, Bounds ob, float tolerance)
        {
            if (ob.min.z + tolerance >= pb.center.z) return XCollisionType.LeftHit;
            if (ob.max.z - tolerance <= pb.center.z) return XCollisionType.RightHit;

            return XCollisionType.Straight;
        }
        private static YCollisionType GetHeightCollisionType(Collider pb, Collider ob, float tolerance)
        {
            // For a collider rotated about z, its lower edge is estimated as its top minus its
            // width times the sine of the angle, e.g. top 2, width 1 and 30 degrees give 1.5.
            float cornerDistanceY = ob.transform.eulerAngles.z == 0 
                ? ob.bounds.min.y 
                : (ob.bounds.max.y - (ob.bounds.size.x * Mathf.Sin(ob.transform.eulerAngles.z * Mathf.Deg2Rad)));

            float z = ob.bounds.max.y;

            // Bottom is tested before Top and wins if both hold. The unrotated collider's top, or
            // the rotated one's estimated lower edge, plus tolerance must be at or below the
            // centre.
            if (ob.transform.eulerAngles.z == 0 && z + tolerance <= pb.bounds.center.y ||
                ob.transform.eulerAngles.z != 0 && cornerDistanceY + tolerance <= pb.bounds.center.y)
                return YCollisionType.Bottom;

            if (cornerDistanceY - tolerance >= pb.bounds.center.y) return YCollisionType.Top;
            
            return YCollisionType.Middle;
        }
        /// <summary>
        /// Uses the same rule as the width check, but along world x, giving Ahead, Behind or
        /// Normal.
        /// </summary>
        private static ZCollisionType GetZCollisionType(Bounds pb, Bounds ob, float tolerance)
        {
            if (ob.min.x + tolerance >= pb.center.x) return ZCollisionType.Ahead;
            if (ob.max.x - tolerance <= pb.center.x) return ZCollisionType.Behind;

            return ZCollisionType.Normal;
        }
        #endregion
    }
    public struct CollisionType
    {
        public Collider Collider;
        public XCollisionType XType;
        public YCollisionType YType;
        public ZCollisionType ZType;

        public CollisionType(XCollisionType x, YCollisionType y, ZCollisionType z, Collider collider)
        {
            this.XType = x;
            this.YType = y;
            this.ZType = z;
            Collider = collider;
        }

        public static bool operator ==(CollisionType c1, CollisionType c2)
        {
            return (c1.Equals(c2));
        }

        public static bool operator !=(CollisionType c1, CollisionType c2)
        {
            return (!c1.Equals(c2));
        }

        /// <summary>
        /// Only the three axis types are compared. Collider is ignored here and in GetHashCode, so
        /// hits on different colliders can be equal.
        /// </summary>
        public bool Equals(CollisionType other)
        {
            return XType == other.XType && YType == other.YType && ZType == other.ZType;
        }
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            return obj is CollisionType && Equals((CollisionType) obj);
        }
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = (int) XType;
                hashCode = (hashCode * 397) ^ (int) YType;
                hashCode = (hashCode * 397) ^ (int) ZType;
                return hashCode;
            }
        }
        public override string ToString()
        {
            return string.Format("XType: {0}, YType: {1}, ZType: {2}", XType, YType, ZType);
        }
    }
}
