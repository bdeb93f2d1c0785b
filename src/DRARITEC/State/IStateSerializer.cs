/*
 * Contract to save and load GameState, with an IsClear query and Reset.
 */
namespace DRARITEC.State
{
    public interface IStateSerializer
    {
        void Save(GameState state);
        GameState Load();
        bool IsClear { get; }
        void Reset();
    }
}
