/*
 * Pools GameObject instances by original. Pop asks the original's stack for an instance, then
 * parents, places and activates it; Push hands it back to its own stack. Two maps hold the shared
 * state: _stacks keyed by original and _poolObjects keyed by instance, filled through each stack's
 * creation event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DRARITEC.Unity.ObjectPool
{
	/// <summary>
	/// One PoolObjectStack per original; idle instances are parked under a heap object that
	/// survives scene loads.
	/// </summary>
	public class PoolManager : IPoolManager
	{
		private readonly Dictionary<GameObject, PoolObjectStack> _stacks = new Dictionary<GameObject, PoolObjectStack>();
		private readonly Dictionary<GameObject, PoolObject> _poolObjects = new Dictionary<GameObject, PoolObject>();
		private Transform _heap;

		private Transform Heap
		{
			get
			{
				// A destroyed heap took its parked instances with it, so the stacks start over.
				if (_heap == null)
				{
					_stacks.Clear();
					_poolObjects.Clear();
					_heap = new GameObject("PoolHeap").transform;
					Object.DontDestroyOnLoad(_heap.gameObject);
				}
				return _heap;
			}
		}

		public PoolObject Pop(GameObject original, Vector3 localPosition, Transform parent = null, bool activate = true)
		{
			// Read Heap before the lookup: a destroyed heap makes the getter clear both maps,
			// which would drop a stack fetched earlier.
			var heap = Heap;
			// Capacity and size 0 matter only when this call creates the stack.
			var poolObject = GetStack(original, 0, 0).Pop(heap);
			var transform = poolObject.Instance.transform;
			transform.SetParent(parent, false);
			transform.localPosition = localPosition;
			poolObject.Instance.SetActive(activate);
			return poolObject;
		}

		public PoolObject Pop(GameObject original)
		{
			return Pop(original, Vector3.zero);
		}

		public PoolObject Pop(GameObject original, bool activate)
		{
			return Pop(original, Vector3.zero, null, activate);
		}

		public void Push(GameObject gameObject, bool moveToHeap = true, bool moveToScrapyardLocation = false)
		{
			// The indexer throws for an object no stack here created.
			Push(_poolObjects[gameObject], moveToHeap, moveToScrapyardLocation);
		}

		public void Push(PoolObject poolObject, bool moveToHeap = true, bool moveToScrapyardLocation = false)
		{
			poolObject.Stack.Push(poolObject, moveToHeap ? Heap : null, moveToScrapyardLocation);
		}

		public void Clear(bool destroyObjectsInHeap = false)
		{
			if (destroyObjectsInHeap)
			{
				foreach (var stack in _stacks.Values)
				{
					while (stack.ObjectCount > 0)
					{
						Object.Destroy(stack.Pop(null).Instance);
					}
				}
			}
			_stacks.Clear();
			_poolObjects.Clear();
		}

		/// <summary>
		/// True for an original with a stack and for an instance made by one.
		/// </summary>
		public bool IsObjectRegistered(GameObject original)
		{
			return _stacks.ContainsKey(original) || _poolObjects.ContainsKey(original);
		}

		public void PreloadStacks(IEnumerable<PoolPreloadData> preloadData, bool moveToHeap = true, bool addDontDestroyOnLoad = false, bool moveToScrapyardLocation = false)
		{
			// Drains the coroutine at once, so every stack is filled before this returns.
			var enumerator = PreloadStacksAsync(preloadData, moveToHeap, addDontDestroyOnLoad, moveToScrapyardLocation);
			while (enumerator.MoveNext())
			{
			}
		}

		/// <summary>
		/// Fills one stack per frame.
		/// </summary>
		public IEnumerator PreloadStacksAsync(IEnumerable<PoolPreloadData> preloadData, bool moveToHeap = true, bool addDontDestroyOnLoad = false, bool moveToScrapyardLocation = false)
		{
			foreach (var data in preloadData)
			{
				var heap = moveToHeap ? Heap : null;
				// Capacity and count apply only to a new stack; FillStack still gets the count.
				GetStack(data.Original, data.Capacity, data.ObjectCount).FillStack(data.ObjectCount, heap, addDontDestroyOnLoad, moveToScrapyardLocation);
				yield return null;
			}
		}

		private PoolObjectStack GetStack(GameObject original, int capacity, int size)
		{
			PoolObjectStack stack;
			if (!_stacks.TryGetValue(original, out stack))
			{
				stack = new PoolObjectStack(original, capacity, size);
				// Registers every created instance, so Push by GameObject and IsObjectRegistered
				// find it.
				stack.PoolObjectCreated += (s, poolObject) => _poolObjects[poolObject.Instance] = poolObject;
				_stacks[original] = stack;
			}
			return stack;
		}
	}
}
