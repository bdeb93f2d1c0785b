using System;
using System.Collections.Generic;
using UnityEngine;

namespace DRARITEC.Unity.Extensions
{
    public static class GameObjectUtils
    {
        /// <summary>
        /// The root and all its descendants, active or not, depth first, that match the predicate.
        /// </summary>
        public static IEnumerable<GameObject> FindObjects(GameObject root, Func<GameObject, bool> predicate)
        {
            if (predicate(root))
            {
                yield return root;
            }
            for (int i = 0; i < root.transform.childCount; i++)
            {
                foreach (var found in FindObjects(root.transform.GetChild(i).gameObject, predicate))
                {
                    yield return found;
                }
            }
        }

        public static bool HasComponent<T>(this GameObject go) where T : Component
        {
            return go.GetComponent<T>() != null;
        }

        /// <summary>
        /// The first descendant with the given name, searched depth first; null if none.
        /// </summary>
        public static GameObject FindChildRecoursively(this GameObject go, string name)
        {
            foreach (var found in FindObjects(go, o => o != go && o.name == name))
            {
                return found;
            }
            return null;
        }

        /// <summary>
        /// The name of the prefab an instance was made from: its name without "(Clone)".
        /// </summary>
        public static string GetPrefabName(this GameObject go)
        {
            return go.name.Replace("(Clone)", string.Empty).Trim();
        }

        /// <summary>
        /// The hierarchy path, e.g. "Root/Panel/Button".
        /// </summary>
        public static string GetPath(this GameObject go)
        {
            var parent = go.transform.parent;
            return parent == null ? go.name : parent.gameObject.GetPath() + "/" + go.name;
        }

        /// <summary>
        /// Moves the transform under a new parent, keeping its local position, rotation and scale.
        /// </summary>
        public static void Reparent(this Transform transform, Transform parent)
        {
            transform.SetParent(parent, false);
        }
    }
}
