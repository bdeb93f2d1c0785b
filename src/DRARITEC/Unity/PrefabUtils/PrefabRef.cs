/*
 * Placeholder component that replaces itself with an instance of its prefab. Awake, or a lookup
 * through Find, FindChild or FindComponentInChildren, instantiates the prefab and gives it the
 * placeholder's name, parent and local transform. It then sends OnInstantiate with the new object
 * and destroys the placeholder GameObject. The static finders therefore return the real object
 * whether the target is a plain object or a placeholder, expanding a placeholder on demand.
 */
using System;
using System.Linq;
using DRARITEC.Unity.Extensions;
using DRARITEC.Generic.Extensions;
using UnityEngine;

namespace DRARITEC.Unity.PrefabUtils
{
	public class PrefabRef : MonoBehaviour
	{
		public PrefabRef()
		{
		}
		
		public GameObject prefab;
		public bool dontChangeParent;
		public bool usePrefabPosition;
		
		private bool _instantiated;

		public static GameObject Find(string name)
		{
			var instance = GameObject.Find(name);
			if (instance == null)
			{
				return null;
			}
			// Only the first PrefabRef on the found object is expanded; the placeholder is
			// destroyed and the new instance returned.
			return instance.GetComponent<PrefabRef>() != null ? instance.GetComponent<PrefabRef>().Instantiate() : instance;
		}
		
		public static GameObject FindChild(GameObject root, string name)
		{
			var instance = root.transform.Find(name);
			if (instance == null)
			{
				return null;
			}
			return instance.gameObject.GetComponent<PrefabRef>() != null ? 
				instance.gameObject.GetComponent<PrefabRef>().Instantiate() : instance.gameObject;
		}

		public static T FindComponentInChildren<T>(GameObject root) where T : Component
		{
			// Objects that already carry T are preferred; otherwise the first placeholder whose
			// prefab carries T is expanded.
			var instance = GameObjectUtils.FindObjects(root, o => o.HasComponent<T>()).FirstOrDefault();
			if (instance != null)
			{
				return instance.GetComponent<T>();
			}
			instance = GameObjectUtils.FindObjects(root,
				o => o.GetComponents<PrefabRef>().Any(x => x.prefab != null && x.prefab.HasComponent<T>())).FirstOrDefault();
			if (instance != null)
			{
				return instance.GetComponents<PrefabRef>().FirstOrDefault(x => x.prefab.HasComponent<T>()).Instantiate().GetComponent<T>();
			}
			return null;
			
		}
		
		private void Awake()
		{
			if (!_instantiated)
			{
				Instantiate();
			}
		}

		private GameObject Instantiate()
		{
			// The flag is set before creation, so a later Awake skips expansion even if creation
			// throws.
			_instantiated = true;
			GameObject go = null;
			try
			{
				go = CreateInstance();
				if (SetupInstance(go))
				{
					// The message reaches the placeholder's own components, before the placeholder
					// is destroyed.
					gameObject.SendMessage("OnInstantiate", go, SendMessageOptions.DontRequireReceiver);
					Debug.Log("<color=#FF9090>Prefab '" + name + "' instantiated</color>");
				}
			}
			catch (Exception ex)
			{
				Debug.LogError(ex.Message + " : " + gameObject.name);
			}
			// The placeholder is destroyed in every case, including an exception or a null
			// instance, and the caller then receives null.
			DestroyImmediate(gameObject);
			return go;
		}

		protected virtual GameObject CreateInstance()
		{
			// The instance starts at the placeholder's world position and rotation; SetupInstance
			// then overwrites the local values unless usePrefabPosition is set.
			var result = UnityEngine.Object.Instantiate(prefab, transform.position, transform.rotation);
			if (result == null)
			{
				Debug.LogError(gameObject.GetPath() + " : can't create instance!");
			}
			return result;
		}

		private bool SetupInstance(GameObject go)
		{
			if (go != null)
			{
				if (!dontChangeParent)
				{
					go.transform.Reparent(transform.parent);
				}
				go.name = gameObject.name;
				if (!usePrefabPosition)
				{
					// Dirty hack for 2D elements!
					if (transform is RectTransform && go.transform is RectTransform)
					{
						// UI placement depends on anchors, pivot and offsets, so these are copied
						// instead of localPosition alone.
						CopyRectTransformValues((RectTransform)transform, (RectTransform)go.transform);
					}
					else
					{
						go.transform.localPosition = transform.localPosition;
					}
					// Rotation is copied only when the prefab's own placement is not kept.
					go.transform.localRotation = transform.localRotation;
				}
				// Scale is reset to one whatever the placeholder or the prefab had.
				go.transform.localScale = Vector3.one;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Copy only important values from original RectTransform to destination
		/// </summary>
		/// <param name="source">Source RectTransform</param>
		/// <param name="destination">Destination RectTransform</param>
		private static void CopyRectTransformValues(RectTransform source, RectTransform destination)
		{
			destination.pivot = source.pivot;
			destination.anchorMax = source.anchorMax;
			destination.anchorMin = source.anchorMin;
			destination.offsetMax = source.offsetMax;
			destination.offsetMin = source.offsetMin;
			destination.anchoredPosition = source.anchoredPosition;
			// The 3D form also carries z, which the 2D anchoredPosition leaves out.
			destination.anchoredPosition3D = source.anchoredPosition3D;
		}
	}
}
