/*
 * MonoBehaviour exposing its inspector-edited PreloadData list as the IPreloadDataSource
 * enumeration; the property returns the list itself.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DRARITEC.Unity.ObjectPool
{
	public class PoolPreloadInterface : MonoBehaviour, IPreloadDataSource
	{
		public System.Collections.Generic.IEnumerable<PoolPreloadData> PoolPreloadData
		{
			get
			{
				return PreloadData;
			}
		}
		public List<PoolPreloadData> PreloadData;
	}
}
