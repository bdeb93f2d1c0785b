/*
 * Extension methods for grid data. They write randomized rotations back into a FindPath level,
 * convert between flat, list and two-dimensional arrays in row-major order, and list a cell's
 * orthogonal neighbours.
 */
using System;
using System.Collections.Generic;
using DRARITEC.Generic.Extensions;
using DRARITEC.DormeNo.Minigames.FindPath;

namespace DRARITEC.DormeNo.Minigames
{
    public static class CellularGameExtension
    {
        #region Rectangular
        public static void SetRandomInCells(this FindPathMiniGameLevel lvl)
        {
            FindPathElement[] rondomizedCells = CellularMinigameGameTools.RadomizeCells(lvl.Elements, lvl.ProcentOfRandom);

            if (rondomizedCells == null) return;
            foreach (var el in rondomizedCells)
            {
                // Each element's Number is used as a 1-based position in Elements, so element 1
                // goes back to index 0.
                lvl.Elements[el.Number - 1] = el;
            }
        }

        public static List<T> ArrayToList<T>(this T[] elements)
        {
            List<T> resultList = new List<T>();

            foreach (var el in elements)
            {
                resultList.Add(el);
            }

            return resultList;
        }

        public static T[,] ToRectangular<T>(this T[] flatArray, int width)
        {
            // Rounds up so a partial last row still fits. For example, 7 elements with width 3
            // give 3 rows, and cells [2,1] and [2,2] keep their default value.
            int height = (int)Math.Ceiling((double)flatArray.Length / width);
            var result = new T[height, width];

            for (int i = 0; i < flatArray.Length; ++i)
            {
                int row = i / width;
                int col = i % width;

                result[row, col] = flatArray[i];
            }

            return result;
        }

        public static List<T> TwoDimArrayToList<T>(this T[,] twoDimArr)
        {
            // GetLength(0) is the row count, despite the name. The loops read row by row, which
            // reverses ToRectangular but also includes any default padding cells.
            int width = twoDimArr.GetLength(0);
            int height = twoDimArr.GetLength(1);
            
            List<T> result = new List<T>();
            
            for (int i = 0; i < width; ++i)
            {
                for (int j = 0; j < height; ++j)
                {
                    result.Add(twoDimArr[i,j]);
                }
            }

            return result;
        }

        public static IEnumerable<T> AdjacentElements<T>(this T[,] arr, int row, int column)
        {
            int rows = arr.GetLength(0);
            int cols = arr.GetLength(1);

            for (int iRow = row - 1; iRow <= row + 1; ++iRow)
            {
                for (int iCol = column - 1; iCol <= column + 1; ++iCol)
                {
                    if (iRow >= 0 && iCol >= 0 && iCol < cols && iRow < rows)
                    {
                        // Keeps only cells that share the row or the column and are not the
                        // centre, so there are at most 4 neighbours and 2 at a corner. They come
                        // out in the order up, left, right, down.
                        if ((iRow == row || iCol == column) && (iRow != row || iCol != column))
                        {
                            yield return arr[iRow, iCol];
                        }
                    }
                }
            }
        }
        #endregion
    }
}
