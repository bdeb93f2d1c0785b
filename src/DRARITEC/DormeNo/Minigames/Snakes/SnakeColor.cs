/*
 * Eight-member enum: None is 0, then Yellow through Pink are 1 to 7.
 */
namespace DRARITEC.DormeNo.Minigames.Snakes
{
    public enum SnakeColor
    {
        None,
        Yellow,
        Red,
        Blue,
        Green,
        Purple,
        LightBlue,
        Pink
    }
}
