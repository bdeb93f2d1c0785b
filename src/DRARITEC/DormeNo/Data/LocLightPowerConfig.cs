using System;
using System.Collections.Generic;
using UnityEngine;

namespace DRARITEC.DormeNo.Data
{
    /// <summary>
    /// Light power of the character materials ("_lghtpow") per location.
    /// </summary>
    [CreateAssetMenu(menuName = "DB/LocLightPowerConfig")]
    public class LocLightPowerConfig : ScriptableObject
    {
        [Serializable]
        public class LocationLight
        {
            public Locations LocationName;
            public float LightPower;
        }

        public List<LocationLight> LocationLightList;
    }
}
