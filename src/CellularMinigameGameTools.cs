/*
 * Static helpers for the cellular minigames. They randomize the rotation of part of a FindPath
 * level's movable elements, load level assets from Resources and group levels into packs ordered
 * by pack number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRARITEC.Generic.Extensions;
using UnityEngine;
using Random = UnityEngine.Random;
using DRARITEC.DormeNo.Minigames;
using DRARITEC.DormeNo.Minigames.FindPath;

public class CellularMinigameGameTools
{
    public static FindPathElement[] RadomizeCells(FindPathElement[] cellsToRandom, float procentOfRandom)
    {
        // Only elements that are neither static nor empty can be rotated.
        FindPathElement[] radomizableCells = cellsToRandom.Where(x => !x.IsStatic && x.ElementType != FindPathElementType.empty).ToArray();

        // Truncated. For example, 10 eligible elements at 25 percent gives 2, not 2.5.
        int countToRandom = (int)(radomizableCells.Length * (procentOfRandom / 100));

        if (countToRandom == 0)
        {
            Debug.LogWarning(FindPathDebugPrefix + "Count of cell to randomize is 0");
            return null;
        }

        // The shuffle picks which elements come first and get rotated; the returned array keeps
        // the shuffled order.
        radomizableCells.Shuffle();

        for (int i = 0; i < countToRandom; i++)
        {
            int randRotationType = RecursiveRandom((int)radomizableCells[i].RotationType, 0, 3);
            radomizableCells[i].RotationType = (FindPathElementRotationType)randRotationType;
        }

        return radomizableCells;
    }
    public static T[] LoadLevelsFromResources<T>(string path) where T : UnityEngine.Object
    {
        return Resources.LoadAll<T>(path);
    }
    
    public static List<CellularPack> GetPacks(CellularLvl[] nonPackedLevels)
    {
        List<CellularPack> result = new List<CellularPack>();

        int packNum = -1;

        // The levels are sorted by Pack, so each pack number is met as one run. A pack is created
        // the first time its number appears, and it collects every level with that number. The -1
        // start makes the first level open a pack.
        foreach (CellularLvl level in nonPackedLevels.OrderBy(x => x.Pack))
        {
            if (level.Pack != packNum)
            {
                packNum = level.Pack;

                CellularLvl[] curPackLvls = nonPackedLevels.Where(x => x.Pack == packNum).ToArray();

                result.Add(new CellularPack(packNum, curPackLvls));
            }
        }

        return result;
    }
    
    static int RecursiveRandom(int current, int min, int max)
    {
        // With min 0 and max 3, the int overload excludes max, so it draws 0, 1 or 2. It draws
        // again until the result differs from current.
        int rand = Random.Range(min, max);

        if (rand == current)
            return RecursiveRandom(rand, min, max);
        else
            return rand;
    }

    public static string FindPathDebugPrefix = "[FindPathMinigame]: ";
}
