/*
 * A level asset, created from the editor, that holds the flat array of snakes cells and an
 * obstacle type.
 */
using UnityEngine;

namespace DRARITEC.DormeNo.Minigames.Snakes
{
    [CreateAssetMenu(fileName = "NewLevel", menuName = "Snakes MiniGame Lvl")]
    public class SnakesLvl : CellularLvl, ICreateEmptyCells
    {
        public SnakesElement[] Elements;
        public ObstacleType ObstacleType;

        /// <summary>
        /// Replaces Elements with width times height new Empty cells numbered from 1; a 3 by 2 grid
        /// gives six cells numbered 1 to 6.
        /// </summary>
        public void CreateEmptyCells(int width, int height)
        {
            Elements = new SnakesElement[width * height];
            int number = 1;
            for (int i = 0; i < Elements.GetLength(0); i++)
            {
                Elements[i] = new SnakesElement();
                Elements[i].Create(number);
                number++;
            }
        }
    }
}
