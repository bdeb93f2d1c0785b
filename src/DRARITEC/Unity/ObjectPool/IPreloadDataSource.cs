/*
 * Contract exposing an enumerable of PoolPreloadData items for the pool.
 */
using System.Collections.Generic;

namespace DRARITEC.Unity.ObjectPool
{
    public interface IPreloadDataSource
    {
        IEnumerable<PoolPreloadData> PoolPreloadData { get; }
    }
}
