/*
 * Keeps a stack of deactivated PoolObject instances for one original GameObject. FillStack
 * pre-creates instances, Pop hands out a stored one or creates a new one when the stack is empty,
 * and Push deactivates an instance and stores it again. Every new instance comes from
 * CreatePoolOject, which places it under the heap transform, or without a heap can mark it
 * DontDestroyOnLoad and park it far away. CreatePoolOject also counts it in StackCapacity and
 * raises PoolObjectCreated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = System.Object;

namespace DRARITEC.Unity.ObjectPool
{
	public sealed class PoolObjectStack
	{
		private readonly Stack<PoolObject> _poolObjectStack;
		/// <summary>
		/// Counts instances created through this stack, not instances currently stored; Push and
		/// Pop leave it unchanged.
		/// </summary>
		public int StackCapacity;
		private static readonly Vector3 ScrapyardLocation = new Vector3(-1024f, -1024f, 0);

		public PoolObjectStack(GameObject original, int capacity, int size)
		{
			Original = original;
			// Initial size is the larger argument made non-negative: capacity 4, size 10 gives 10;
			// capacity -5, size -3 gives 3.
			_poolObjectStack = new Stack<PoolObject>(Mathf.Abs(Mathf.Max(capacity, size)));
		}

		public event Action<PoolObjectStack, PoolObject> PoolObjectCreated;

		public int ObjectCount
		{
			get
			{
				return _poolObjectStack.Count;
			}
		}

		public GameObject Original { get; private set; }

		public void FillStack(int instanceCount, Transform poolHeap, bool addDontDestroyOnLoad = false, bool moveToScrapyardLocation = false)
		{
			for (int i = 0; i < instanceCount; i++)
			{
				var poolObject = CreatePoolOject(poolHeap, addDontDestroyOnLoad, moveToScrapyardLocation);
				poolObject.Deactivate();
				_poolObjectStack.Push(poolObject);
			}
		}

		public PoolObject Pop(Transform poolHeap)
		{
			// An instance created here uses the default flags, so it is neither marked
			// DontDestroyOnLoad nor moved to the scrapyard.
			return _poolObjectStack.Count > 0 ? _poolObjectStack.Pop() : CreatePoolOject(poolHeap);
		}

		public void Push(PoolObject poolObject, Transform poolHeap, bool moveToScrapyardLocation)
		{
			poolObject.Deactivate();
			var poolObjectTransform = poolObject.Instance.transform;
			// With no heap and no scrapyard move, the else branch runs SetParent(null), which
			// detaches the object to the scene root at local zero.
			if (poolHeap == null && moveToScrapyardLocation)
			{
				poolObjectTransform.localPosition = ScrapyardLocation;
			}
			else
			{
				poolObjectTransform.SetParent(poolHeap, false);
				poolObjectTransform.localPosition = Vector3.zero;
			}
			_poolObjectStack.Push(poolObject);
		}

		private PoolObject CreatePoolOject(Transform poolHeap, bool addDontDestroyOnLoad = false, bool moveToScrapyardLocation = false)
		{
			var poolObject = new PoolObject(this);
			var poolObjectTransform = poolObject.Instance.transform;
			if (poolHeap == null)
			{
				if (addDontDestroyOnLoad)
				{
					UnityEngine.Object.DontDestroyOnLoad(poolObject.Instance);
				}
				if (moveToScrapyardLocation)
				{
					poolObjectTransform.localPosition = ScrapyardLocation;
				}
			}
			else
			{
				poolObjectTransform.SetParent(poolHeap, false);
				poolObjectTransform.localPosition = Vector3.zero;
			}
			poolObject.Initialize();
			StackCapacity++;
			// The event is invoked without a null check, so a handler must be attached before the
			// first instance is created.
			PoolObjectCreated(this, poolObject);
			return poolObject;
		}
	}
}
