using System;
using System.Collections.Generic;
using UnityEngine;

namespace DRARITEC.DormeNo.Data
{
    [CreateAssetMenu(menuName = "DB/GameSettings")]
    public class GameSettings : ScriptableObject
    {
        /// <summary>
        /// Where a character arrives in a location.
        /// </summary>
        [Serializable]
        public class PortalSetting
        {
            public Locations Location;
            public Vector3 Position;
        }

        /// <summary>
        /// Rest points of a location and how many idle characters may stand on them.
        /// </summary>
        [Serializable]
        public class CharacterLocPoint
        {
            public Locations Location;
            public List<Vector3> Positions;
            public int MaxActiveCharacter;
        }

        public List<PortalSetting> PortalsSettings;
        public List<CharacterLocPoint> CharacterLocPoints;
    }
}
