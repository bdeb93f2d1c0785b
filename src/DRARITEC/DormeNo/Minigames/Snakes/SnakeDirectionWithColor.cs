/*
 * Pairs a snake's travel direction with that snake's color.
 */
namespace DRARITEC.DormeNo.Minigames.Snakes
{
    public class SnakeDirectionWithColor
    {
        public SnakeDirection Direction { get; set; }
        public SnakeColor Color { get; set; }
    }
}
