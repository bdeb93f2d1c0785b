/*
 * Object pool contract keyed by an original GameObject: Pop returns a PoolObject, Push hands an
 * instance back, Clear empties the pool, and IsObjectRegistered checks an original. PreloadStacks
 * fills stacks from PoolPreloadData in one call; PreloadStacksAsync takes the same arguments but
 * returns an IEnumerator.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

namespace DRARITEC.Unity.ObjectPool
{
    public interface IPoolManager
    {
        PoolObject Pop(GameObject original, Vector3 localPosition, Transform parent = null, bool activate = true);
        PoolObject Pop(GameObject original);
        PoolObject Pop(GameObject original, bool activate);
        /// <summary>
        /// Push accepts either a raw GameObject or its PoolObject wrapper.
        /// </summary>
        void Push(GameObject gameObject, bool moveToHeap = true, bool moveToScrapyardLocation = false);
        void Push(PoolObject poolObject, bool moveToHeap = true, bool moveToScrapyardLocation = false);
        void Clear(bool destroyObjectsInHeap = false);
        bool IsObjectRegistered(GameObject original);
        void PreloadStacks(IEnumerable<PoolPreloadData> preloadData, bool moveToHeap = true, bool addDontDestroyOnLoad = false, bool moveToScrapyardLocation = false);
        IEnumerator PreloadStacksAsync(IEnumerable<PoolPreloadData> preloadData,
            bool moveToHeap = true,
            bool addDontDestroyOnLoad = false,
            bool moveToScrapyardLocation = false);
    }
}
