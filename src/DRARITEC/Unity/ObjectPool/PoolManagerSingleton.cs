/*
 * Exposes one shared PoolManager, created when the class is first used, through static Pop and
 * Push that forward their arguments unchanged.
 */
using UnityEngine;

namespace DRARITEC.Unity.ObjectPool
{
	/// <summary>
	/// Static access to the one pool of the game.
	/// </summary>
	public static class PoolManagerSingleton
	{
		private static readonly IPoolManager _instance = new PoolManager();

		public static PoolObject Pop(GameObject original, Vector3 localPosition, Transform parent = null, bool activate = true)
		{
			return _instance.Pop(original, localPosition, parent, activate);
		}

		public static void Push(PoolObject poolObject, bool moveToHeap = true, bool moveToScrapyardLocation = false)
		{
			_instance.Push(poolObject, moveToHeap, moveToScrapyardLocation);
		}
	}
}
