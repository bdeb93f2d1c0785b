/*
 * Serializable record that pairs an original GameObject with a capacity and object count, editable
 * in the Unity inspector.
 */
using System;
using DRARITEC.Unity;
using UnityEngine;

namespace DRARITEC.Unity.ObjectPool
{
	[Serializable]
	public class PoolPreloadData
	{
		public PoolPreloadData(GameObject obj)
		{
			Original = obj;
		}

		public GameObject Original;

		public int Capacity;

		public int ObjectCount;
	}
}
