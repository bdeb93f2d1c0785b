/*
 * Data types for levels. Each CellularLvl asset holds the grid size, time limit, points, pack and
 * number, and CellularPack groups levels under one pack number.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DRARITEC.DormeNo.Minigames
{
    public abstract class CellularLvl : ScriptableObject
    {
        public int PointsForLevel;
        public int Width = 1;
        public int Height = 1;
        public float TimeToPass = 1;
        public int Pack = 1;
        public int Number = 1;
    }
    
    public class CellularPack
    {
        public CellularPack(int packNumber, CellularLvl[] levels)
        {
            PackNumber = packNumber;
            // Sorted by Number, so an index is a rank. For example, Numbers 3, 1, 2 put Number 1
            // at Levels[0].
            Levels = levels.OrderBy(x => x.Number).ToList();
        }

        public int PackNumber { get; protected set; }
        public List<CellularLvl> Levels { get; protected set; }
    }
}
