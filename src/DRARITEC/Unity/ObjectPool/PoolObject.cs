using UnityEngine;

namespace DRARITEC.Unity.ObjectPool
{
	/// <summary>
	/// One instance of a stack's original; it remembers the stack it goes back to.
	/// </summary>
	public class PoolObject
	{
		public PoolObject(PoolObjectStack stack)
		{
			Stack = stack;
			Instance = Object.Instantiate(stack.Original);
		}

		public PoolObjectStack Stack { get; private set; }

		public GameObject Instance { get; private set; }

		/// <summary>
		/// Names the instance like its original, without "(Clone)".
		/// </summary>
		public void Initialize()
		{
			Instance.name = Stack.Original.name;
		}

		public void Deactivate()
		{
			Instance.SetActive(false);
		}
	}
}
