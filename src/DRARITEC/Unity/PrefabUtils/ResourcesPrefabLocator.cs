/*
 * Resolves a prefab name to a Resources path by substring match against a serialized path list,
 * then loads it as a GameObject. When no path contains the name, it logs an error and returns
 * null.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace DRARITEC.Unity.PrefabUtils
{
    public class ResourcesPrefabLocator : MonoBehaviour
    {
        // Have to use string instead of Dictionary because Unity strips generics
        [SerializeField]
        protected List<string> _prefabPaths = new List<string>();

        public List<string> PrefabPaths
        {
            get { return _prefabPaths; }
        }

        public GameObject GetPrefab(string prefabName)
        {
            if (
                _prefabPaths.Any(
                    p =>
// ReSharper disable once SimplifyLinqExpression
                        p.Contains(prefabName)) == false)
            {
                Debug.LogError(string.Format("Couldn't find prefab with name \"{0}\"! Check ResourcesPrefabLocator config!", prefabName));
                return null;
            }

            // First match in list order wins: for "Tree", a listed "Props/TreeBig" would be chosen
            // over a later "Props/Tree".
            string path = _prefabPaths.FirstOrDefault(p => p.Contains(prefabName));
            GameObject obj = Resources.Load<GameObject>(path);
            return obj;
        }
    }
}
