using System.IO;
using UnityEngine;

namespace DRARITEC.BuildUtils
{
    /// <summary>
    /// What was built: product, version and, in full, bundle id and build time.
    /// </summary>
    public static class BuildInfo
    {
        public static string AsString(bool full)
        {
            var result = Application.productName + " " + Application.version;
            if (full)
            {
                result += "\nBundle: " + Application.bundleIdentifier
                    + "\nBuilt: " + File.GetLastWriteTimeUtc(typeof(BuildInfo).Assembly.Location).ToString("u");
            }
            return result;
        }
    }
}
