using UnityEngine;

/// <summary>
/// Copies this component's renderer's shared materials to prevent default Unity behaviour
/// of saving the material data with the scene, so when you want to go back to a previous level,
/// you don't have to expect the materials have been saved with the scene.
/// </summary>
namespace DRARITEC.Unity
{
    internal class SharedMaterialDetacher : MonoBehaviour
    {
        [HideInInspector]
        [SerializeField]
        private Material _materialCopy;

        public void Awake()
        {
            Renderer rend = null;
            rend = GetComponent<Renderer>();
            // Without a Renderer nothing is copied, and OnDestroy has nothing to free.
            if (rend == null)
            {
                return;
            }

            // The copy is kept in a field because runtime-created materials are not freed with the
            // object. OnDestroy destroys it explicitly.
            _materialCopy = new Material(rend.material);
            rend.material = _materialCopy;
        }

        public void OnDestroy()
        {
            if (_materialCopy != null)
            {
                DestroyImmediate(_materialCopy);
            }
        }
    }
}
