/*
 * Preload returns an IEnumerator, so callers can step it as a coroutine.
 */
using System.Collections;

namespace DRARITEC.Unity.ObjectPool
{
    public interface IAsyncPoolPreloader
    {
        IEnumerator Preload();
    }
}
