/*
 * Tile kinds for the path grid and four quarter-turn rotations, numbered 0 to 3 in 90-degree
 * steps.
 */
namespace DRARITEC.DormeNo.Minigames.FindPath {
    public enum FindPathElementType {
        empty,
        corner,
        line,
        entry,
        exit
    }

    public enum FindPathElementRotationType {
        rotation_0,
        rotation_90,
        rotation_180,
        rotation_270
    }
}
