/*
 * Holds an enemy's scene object, grid column and row, and index.
 */
namespace DRARITEC.DormeNo.Minigames
{
    using UnityEngine;

    public class EnemyInfo
    {
        public GameObject Enemy;
        public int PosX;
        public int PosY;
        public int EnemyIndex;
    }
}
