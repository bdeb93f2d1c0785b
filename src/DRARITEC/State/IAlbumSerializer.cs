/*
 * Persistence contract: Save takes an AlbumData, Load returns one.
 */
using DRARITEC.Album;

namespace DRARITEC.State
{
    public interface IAlbumSerializer
    {
        void Save(AlbumData albumState);
        AlbumData Load();
    }
}
