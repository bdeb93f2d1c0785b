/*
 * Byte-sized enum of eight states, IsIdle (0) through IsCrash (7).
 */
namespace DRARITEC.DormeNo.Minigames.Runner
{
    public enum TypeAnim : byte
    {
        IsIdle,
        IsRun,
        IsJump,
        IsFall,
        IsRight,
        IsLeft,
        IsHill,
        IsCrash,
    }
}
