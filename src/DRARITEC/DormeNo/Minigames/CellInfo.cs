/*
 * Describes one labyrinth grid cell, filled in from a text token by InitByName. A token with an
 * underscore is read as a prefix plus a numeric id, one without it as a keyword, and the matching
 * flags and ids are set. EnemyMovement later reads these cells through the labyrinth grid and
 * updates their enemy visit and current-cell flags during play.
 */
namespace DRARITEC.DormeNo.Minigames
{
    using System;
    using System.Linq;
    using UnityEngine;

    public class CellInfo
    {
        /// <summary>
        /// Walkable; only the branches in InitByName set it, so gate cells and unrecognised tokens
        /// stay blocked.
        /// </summary>
        public bool IsFree;
        public int KeyId;
        public int GateId;
        public int EnemyId;

        public bool IsLife;
        public bool IsExit;
        /// <summary>
        /// Set and cleared by EnemyMovement while an enemy walks its path, so it changes during
        /// play.
        /// </summary>
        public bool isEnemyVisit;

        public bool isHeroStartCell;
        public bool isHeroCurrentCell;

        public bool isEnemyStartCell;
        public bool isEnemyCurrentCell;

        public GameObject CurrentObj;

        public void InitByName(String str)
        {
            string tmp = str.Trim();
            string tmpID = string.Empty;
            if (tmp.Contains("_"))
            {
                // Only the first two parts count: "Key_3" gives KeyId 3 and marks the cell free,
                // and any further parts are ignored; Int32.Parse throws on a non-numeric id.
                string[] stringArray = str.Split('_');
                tmpID = stringArray[1].Trim();

                if (stringArray[0].Contains("Gate"))
                {
                    GateId = Int32.Parse(tmpID);
                }
                else if (stringArray[0].Contains("Key"))
                {
                    IsFree = true;
                    KeyId = Int32.Parse(tmpID);
                }
                else if (stringArray[0].Contains("Enemy"))
                {
                    IsFree = true;
                    isEnemyStartCell = true;
                    isEnemyCurrentCell = true;
                    EnemyId = Int32.Parse(tmpID);
                }
                else if (stringArray[0] == "T")
                {
                    IsFree = true;
                    EnemyId = Int32.Parse(tmpID.Trim());
                }
            }
            else
            {
                if (str.Contains("Life"))
                {
                    IsFree = true;
                    IsLife = true;
                }
                else if (str.Contains("Road"))
                {
                    IsFree = true;
                }
                else if (str.Contains("Hero"))
                {
                    IsFree = true;
                    isHeroCurrentCell = true;
                    isHeroStartCell = true;
                }

                // Checked apart from the chain above, so a token holding both "Road" and "Exit"
                // sets both flags.
                if (str.Contains("Exit"))
                {
                    IsFree = true;
                    IsExit = true;
                }
            }
        }
    }
}
