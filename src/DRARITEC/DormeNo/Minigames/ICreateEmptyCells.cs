/*
 * Fills a grid of the given width and height with empty cells.
 */
namespace DRARITEC.DormeNo.Minigames {
    public interface ICreateEmptyCells
    {
        void CreateEmptyCells(int width, int height);
    }
}
