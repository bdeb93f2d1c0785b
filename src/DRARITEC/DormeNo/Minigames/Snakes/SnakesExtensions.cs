/*
 * Extension helpers for the snakes game: opposite directions, display colors for snake colors, and
 * the direction between two adjacent cells.
 */
using UnityEngine;

namespace DRARITEC.DormeNo.Minigames.Snakes
{
    public static class SnakesExtensions
    {
        /// <summary>
        /// Maps each of the four directions to its reverse; any other value, None included, gives
        /// None. AddCellOccupation uses it to refuse a pass that runs against an existing one.
        /// </summary>
        public static SnakeDirection GetOppositeDirection(this SnakeDirection dir)
        {
            switch (dir)
            {
                case SnakeDirection.BottomToTop:
                    return SnakeDirection.TopToBottom;
                case SnakeDirection.TopToBottom:
                    return SnakeDirection.BottomToTop;
                case SnakeDirection.RightToLeft:
                    return SnakeDirection.LeftToRight;
                case SnakeDirection.LeftToRight:
                    return SnakeDirection.RightToLeft;
                default:
                    return SnakeDirection.None;
            }
        }

        /// <summary>
        /// Each named snake color gets a fixed display color; None is shown as gray, and any other
        /// value falls back to black.
        /// </summary>
        public static Color GetUnityColor(this SnakeColor color)
        {
            switch (color)
            {
                case SnakeColor.Blue:
                    return new Color32(60,133,255,255);
                case SnakeColor.LightBlue:
                    return Color.cyan;
                case SnakeColor.Red:
                    return Color.red;
                case SnakeColor.Green:
                    return Color.green;
                case SnakeColor.Pink:
                    return new Color32(255,97,194,255);
                case SnakeColor.Purple:
                    return new Color32(128,0,128,255);
                case SnakeColor.Yellow:
                    return new Color32(255,216,0,255);
                case SnakeColor.None:
                    return Color.gray;
                default:
                    return Color.black;
            }
        }

        /// <summary>
        /// Names the direction of travel from currentCell into a side neighbour by comparing grid
        /// positions. For example, with current at x 2, y 3, a check cell at x 1, y 3 gives
        /// RightToLeft and one at x 2, y 2 gives BottomToTop, so a smaller Ypos counts as up.
        /// Diagonal, distant, identical or null cells give None.
        /// </summary>
        public static SnakeDirection GetDirectionByCells(this SnakesCellController currentCell, SnakesCellController cellToCheck)
        {
            if (currentCell == null || cellToCheck == null) return SnakeDirection.None;
            
            if (cellToCheck.Xpos == currentCell.Xpos-1 && cellToCheck.Ypos == currentCell.Ypos)
            {
                return SnakeDirection.RightToLeft;
            }

            if (cellToCheck.Xpos == currentCell.Xpos && cellToCheck.Ypos == currentCell.Ypos-1)
            {
                return SnakeDirection.BottomToTop;
            }

            if (cellToCheck.Xpos == currentCell.Xpos + 1 && cellToCheck.Ypos == currentCell.Ypos)
            {
                return SnakeDirection.LeftToRight;
            }

            if (cellToCheck.Xpos == currentCell.Xpos && cellToCheck.Ypos == currentCell.Ypos + 1)
            {
                return SnakeDirection.TopToBottom;
            }

            return SnakeDirection.None;
        }
    }
}
