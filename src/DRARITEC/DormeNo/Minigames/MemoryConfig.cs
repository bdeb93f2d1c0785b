/*
 * Stores per-level memory game settings as an asset created from the DB/MemoryConfig menu, one
 * editable MemoryLvl entry per level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DRARITEC.DormeNo.Minigames
{
    [CreateAssetMenu(menuName = "DB/MemoryConfig")]
    public class MemoryConfig : ScriptableObject
    {
        [Serializable]
        public class MemoryLvl
        {
            public int Lvl;
            public int BoardX;
            public int BoardY;
            public int Steps;
            public int[] SpecialCards;
            public int Helps;
        }

        public List<MemoryLvl> MemoryLvls;
    }
}
