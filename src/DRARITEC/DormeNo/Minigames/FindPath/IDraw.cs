/*
 * A single Draw method for path-minigame elements.
 */
namespace DRARITEC.DormeNo.Minigames.FindPath {
    public interface IDraw {
        void Draw ();
    }
}
