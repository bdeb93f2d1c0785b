/*
 * Synchronous counterpart of IAsyncPoolPreloader: Preload returns nothing.
 */
namespace DRARITEC.Unity.ObjectPool
{
    public interface IPoolPreloader
    {
        void Preload();
    }
}
