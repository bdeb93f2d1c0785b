using UnityEngine;
using UnityEngine.Assertions;

namespace DRARITEC.Unity
{
    public static class ScriptableObjectUtils
    {
        /// <summary>
        /// Placeholder for loading an asset via UnityEditor.AssetDatabase; always returns null.
        /// </summary>
        /// <typeparam name="T">Type of Scriptable Object</typeparam>
        /// <param name="assetPath">Absolute or relative path to .asset (or other) file holding the scriptable object instance</param>
        /// <returns>Always null</returns>
        public static T LoadFromAsset<T>(string assetPath) where T : ScriptableObject
        {
            return (T)null;
        }

        /// <summary>
        /// Load scriptable object stored in a ".asset" file via Resources.Load() method.
        /// Method does not support path outside Resources folder; use relative path instead e.g. pass 'MockSettings' instead of './Assets/3rdParty/Singletons/resources/MockSettings.asset'
        /// </summary>
        /// <typeparam name="T">Type of scriptable object</typeparam>
        /// <param name="resourcePath">Relative path to ".asset" file inside the Resource folders</param>
        /// <returns>Scriptable object instance</returns>
        public static T LoadFromResource<T>(string resourcePath) where T : ScriptableObject
        {
            // Returns null when no asset of type T exists at the path. In that case no flags are
            // set.
            T ret = Resources.Load<T>(resourcePath);

            //Prevent issues with modifying the ScriptableObject at runtime becoming permanent by adding flags to the objects
            if (ret != null)
            {
                // DontUnloadUnusedAsset keeps the instance through Resources.UnloadUnusedAssets,
                // so runtime changes last for the session. DontSave and NotEditable keep those
                // changes out of saved data and the inspector.
                ret.hideFlags = HideFlags.DontUnloadUnusedAsset | HideFlags.DontSave | HideFlags.NotEditable | HideFlags.HideInHierarchy;
            }
            return ret;
        }
    }
}
