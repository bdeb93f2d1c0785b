/*
 * Five-member enum: None (0) plus four edge-to-edge traversal directions.
 */
namespace DRARITEC.DormeNo.Minigames.Snakes
{
    public enum SnakeDirection
    {
        None,
        LeftToRight,
        RightToLeft,
        TopToBottom,
        BottomToTop
    }
}
