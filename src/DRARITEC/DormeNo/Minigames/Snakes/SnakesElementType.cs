/*
 * Simple aliases Empty, so both equal 0; Start through Bridge are 1-4.
 */
namespace DRARITEC.DormeNo.Minigames.Snakes
{
    public enum SnakesElementType
    {
        Empty = 0,
        Start,
        Finish,
        Obstacle,
        Bridge,
        Simple = Empty,
    }
}
