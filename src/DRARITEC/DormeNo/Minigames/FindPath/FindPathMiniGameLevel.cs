/*
 * Level asset for the maze minigame, created from the FindPathMiniGame asset menu, holding cell
 * elements as one flat array plus settings read by FindPathGame.
 */
using UnityEngine;

namespace DRARITEC.DormeNo.Minigames.FindPath
{
    [CreateAssetMenu(fileName = "NewLevel", menuName = "FindPathMiniGame")]
    public class FindPathMiniGameLevel : CellularLvl, ICreateEmptyCells
    {
        public float ProcentOfRandom;

        public bool IsRandomInGame;

        public FindPathElement[] Elements;

        public int OptimalPath;

        /// <summary>
        /// Replaces Elements with width * height fresh elements numbered from 1. For example, width
        /// 3 and height 2 give numbers 1 to 6.
        /// </summary>
        public void CreateEmptyCells(int width, int height)
        {
            Elements = new FindPathElement[width * height];

            int n = 1;

            for (int i = 0; i < Elements.GetLength(0); ++i)
            {
                Elements[i] = new FindPathElement();
                Elements[i].Create(n);

                n += 1;
            }
        }
    }
}
