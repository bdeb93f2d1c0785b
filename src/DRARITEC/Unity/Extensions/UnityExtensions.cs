/*
 * Returns a copy of a Vector3 with only z replaced.
 */
using UnityEngine;

namespace DRARITEC.Unity.Extensions
{
    public static class UnityExtensions
    {
        public static Vector3 SetZ(this Vector3 v, float z)
        {
            return new Vector3(v.x, v.y, z);
        }
    }
}
