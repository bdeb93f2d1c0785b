/*
 * Classifies a collision into three cases along each axis, with the centre case (Straight, Middle,
 * Normal) at value 1.
 */
namespace DRARITEC.DormeNo.Minigames {
    public enum XCollisionType {
        LeftHit,
        Straight,
        RightHit
    }
    public enum YCollisionType {
        Top,
        Middle,
        Bottom
    }
    public enum ZCollisionType {
        Ahead,
        Normal,
        Behind
    }
}
