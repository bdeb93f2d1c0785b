/*
 * Asset listing named location volumes. A lookup by name returns the first entry whose Name
 * matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DRARITEC.DormeNo.Data
{
    /// <summary>
    /// World bounds of each location, which the map scales character positions against.
    /// </summary>
    [CreateAssetMenu(menuName = "DB/LocBounds")]
    public class LocBounds : ScriptableObject
    {
        [Serializable]
        public class LocBound
        {
            public string Name;
            public Vector3 Center;
            public Vector3 Size;

            public Bounds Bounds
            {
                // Builds a new Bounds on every read, with Size as the full extent: Center (0,0,0)
                // and Size (10,2,10) span -5..5 on X.
                get { return new Bounds(Center, Size); }
            }
        }

        public List<LocBound> LocBoundsList;

        public LocBound ReadLocBoundByName(string name)
        {
            // Exact, case-sensitive match. Returns null when no name matches, and later duplicates
            // are never returned.
            return LocBoundsList.FirstOrDefault(bound => bound.Name == name);
        }
    }
}
