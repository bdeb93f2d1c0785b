/*
 * Stretches, rotates and places an object each frame so that two points in its local space,
 * PointBgn and PointEnd, land on the world positions of the first two mount objects. Start caches
 * the segment between those points, scaled by the starting localScale. LateUpdate then solves how
 * far to stretch along one direction so the segment's length matches the distance between the
 * mounts, and applies the resulting scale, rotation and position. OnRenderObject can replace
 * ViewDir with a camera's forward vector, which sets the roll about the segment on the next
 * LateUpdate.
 */
using System;
using UnityEngine;

namespace DRARITEC.Animation
{
    public class StretchFX : MonoBehaviour, IMountableFX
    {
        /// <summary>
        /// UserDefined entries are skipped by the index counting in MountPointsCount, SetMountPoint
        /// and GetMountPoint, but LateUpdate always reads the first two array entries.
        /// </summary>
        [Serializable]
        public class MountObject
        {
            public Transform Object;
            public bool UserDefined;
        }
        public Vector3 PointBgn;
        public Vector3 PointEnd;
        public Vector3 StretchDir = new Vector3(1f, 0f, 0f);    // Direction of stretch
        public bool AutoStretchDir = false;
        public Vector3 ViewDir = new Vector3(0f, 0f, 1f);       // Axis of rotate
        public bool ViewDirByCamera = false;
        public MountObject[] MountObjects = { new MountObject() , new MountObject() };
        // Private data
        private Vector3 _bgn;               // PointBgn scaled by original localScale
        private Vector3 _end;               // PointEnd scaled by original localScale
        private Vector3 _segmentDir;        // (_end - _bgn).normalized
        private float _segmentLen;          // (_end - _bgn).magnitude
        private Vector3 _origScale;         // transform.localScale
        private Vector3 _stretchDir;        // Final direction for stretch according to AutoStretchDir

        public int MountPointsCount
        {
            get
            {
                int cnt = 0;
                foreach (MountObject m in MountObjects)
                {
                    if (!m.UserDefined)
                    {
                        cnt++;
                    }
                }
                return cnt;
            }
        }

        /// <summary>
        /// The index counts only entries that are not UserDefined. With [A user-defined, B, C],
        /// index 0 sets B and index 1 sets C. Index 2 runs off the end, leaves idx at 0 and throws.
        /// </summary>
        public void SetMountPoint(int idx, Transform obj)
        {
            foreach (MountObject m in MountObjects)
            {
                if (!m.UserDefined)
                {
                    idx--;
                }
                if (idx == -1)
                {
                    m.Object = obj;
                    break;
                }
            }
            if (idx >= 0)
            {
                throw new ArgumentOutOfRangeException("Index of mount points for '" + gameObject.name + "' is out of range");
            }
        }

        /// <summary>
        /// Uses the same counting as SetMountPoint and throws when the index is past the last
        /// counted entry.
        /// </summary>
        public Transform GetMountPoint(int idx)
        {
            foreach (MountObject m in MountObjects)
            {
                if (!m.UserDefined)
                {
                    idx--;
                }
                if (idx == -1)
                {
                    return m.Object;
                }
            }
            throw new ArgumentOutOfRangeException("Index of mount points for '" + gameObject.name + "' is out of range");
        }

        void Start()
        {
            // Captured once, so every later scale is computed relative to the localScale at Start
            // rather than compounded frame by frame.
            _origScale = transform.localScale;
            _bgn = Vector3.Scale(PointBgn, _origScale);
            _end = Vector3.Scale(PointEnd, _origScale);
            _segmentDir = (_end - _bgn).normalized;
            _segmentLen = (_end - _bgn).magnitude;
            // With AutoStretchDir the stretch follows the segment itself, lengthening it along its
            // own line; otherwise the normalized StretchDir is used.
            _stretchDir = (AutoStretchDir ? _segmentDir : StretchDir.normalized);
        }

        void LateUpdate()
        {
            Transform objBgn = MountObjects[0].Object;
            Transform objEnd = MountObjects[1].Object;
            // Nothing is moved until both mount objects are set.
            if (objBgn != null && objEnd != null)
            {
                Stretch(objBgn.position, objEnd.position);
            }
        }

        /// <summary>
        /// Finds t so that s + t·d, with d the stretch direction, has the same length as v.
        /// Expanding |s + t·d|² = |v|² gives t² + 2·sl·dp·t + sl² − |v|² = 0, whose larger root is
        /// sqrt(sl²(dp² − 1) + |v|²) − sl·dp. For example, with sl = 1, the stretch along the
        /// segment (dp = 1) and mounts 3 units apart, t = 2 and ps is three times s.
        /// </summary>
        private void Stretch(Vector3 from, Vector3 to)
        {
            Vector3 v = to - from;
            Vector3 s = _segmentDir * _segmentLen;
            float dp = Vector3.Dot(_segmentDir, _stretchDir);
            float vl2 = v.sqrMagnitude;
            float sl = _segmentLen;
            float vprl = sl * sl * (dp * dp - 1f) + vl2;
            // Clamping the discriminant at zero keeps the square root defined when no stretch
            // along this direction can reach the target length; ps is then as close to it as this
            // direction allows.
            Vector3 pDir = _stretchDir * (Mathf.Sqrt(Mathf.Max(vprl, 0f)) - sl * dp);
            Vector3 ps = s + pDir;
            // Per-axis scale is the ratio of stretched to original segment components; an axis
            // where the segment has no extent keeps scale 1, avoiding division by zero.
            Vector3 scale = new Vector3(
                Mathf.Abs(s.x) > Mathf.Epsilon ? ps.x / s.x : 1f,
                Mathf.Abs(s.y) > Mathf.Epsilon ? ps.y / s.y : 1f,
                Mathf.Abs(s.z) > Mathf.Epsilon ? ps.z / s.z : 1f
            );
            // q1 undoes a rotation pointing along ps, with an up vector built from world up. q2
            // points along v, with an up vector perpendicular to both v and ViewDir. Together, q2
            // * q1 turns the stretched segment onto the line between the mounts.
            Vector3 up = Vector3.Cross(ps, Vector3.Cross(Vector3.up, ps).normalized);
            Quaternion q1 = Quaternion.Inverse(Quaternion.LookRotation(ps, up));
            Quaternion q2 = Quaternion.LookRotation(v, Vector3.Cross(v, ViewDir).normalized);
            transform.rotation = q2 * q1;
            // Offsets the object so that the scaled and rotated begin point lands exactly on the
            // first mount.
            transform.position = from - transform.rotation * Vector3.Scale(_bgn, scale);
            transform.localScale = Vector3.Scale(_origScale, scale);
        }

        void OnRenderObject()
        {
            // Only a camera whose culling mask includes this object's layer may set ViewDir, and
            // when several do, the last one rendered in a frame wins.
            if (ViewDirByCamera && Camera.current != null && (Camera.current.cullingMask & (1 << gameObject.layer)) != 0)
            {
                ViewDir = Camera.current.transform.forward;
            }
        }
    }
}
