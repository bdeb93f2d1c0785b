/*
 * Enum with a single member, Random, whose value is 0.
 */
namespace DRARITEC.DormeNo.Minigames.Snakes
{
    public enum ObstacleType
    {
        Random,
    }
}
