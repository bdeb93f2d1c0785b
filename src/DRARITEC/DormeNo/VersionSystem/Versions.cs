/*
 * Holds a map from string keys to integer version data, empty when created.
 */
using System.Collections.Generic;

using UnityDI;

using DRARITEC.Serialization;

namespace DRARITEC.DormeNo.VersionSystem
{
    public class Versions
    {
        public Dictionary<string, int> VersionsData = new Dictionary<string, int>();
    }
}
