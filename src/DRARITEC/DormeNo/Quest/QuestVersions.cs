/*
 * Holds a map from string keys to integer versions, empty when created.
 */
using System.Collections.Generic;

using UnityDI;

using DRARITEC.Serialization;

namespace DRARITEC.DormeNo.Quest
{
    public class QuestVersions
    {
        public Dictionary<string, int> Versions = new Dictionary<string, int>();
    }
}
