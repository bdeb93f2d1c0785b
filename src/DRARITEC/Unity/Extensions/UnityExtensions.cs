using UnityEngine;

namespace DRARITEC.Unity.Extensions
{
    public static class UnityExtensions
    {
        public static Vector3 SetZ(this Vector3 v, float z)
        {
            return new Vector3(v.x, v.y, z);
        }

        /// <summary>
        /// A path under the Assets folder ("/Resources/...") made absolute.
        /// </summary>
        public static string AbsolutePath(this string path)
        {
            return Application.dataPath + path;
        }
    }
}
