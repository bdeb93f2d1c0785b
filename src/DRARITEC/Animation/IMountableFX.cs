/*
 * Effect that exposes a count of indexed mount points, each readable and settable as a Transform.
 */
using UnityEngine;

namespace DRARITEC.Animation {
    public interface IMountableFX {
        int MountPointsCount { get; }

        void SetMountPoint(int idx, Transform mounts);
        Transform GetMountPoint(int idx);
    }
}
