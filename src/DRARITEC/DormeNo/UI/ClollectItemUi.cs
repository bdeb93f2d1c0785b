/*
 * Hosts one effect at a time under _fxParent: PlayFx destroys the previous instance, spawns the
 * new prefab there at zero local position and unit scale, and ignores a null prefab.
 */
namespace DRARITEC.DormeNo.UI
{
    using UnityEngine;

    public class ClollectItemUi : MonoBehaviour
    {
        [SerializeField]
        private Transform _fxParent;

        private GameObject _fxInstance;
        
        public void PlayFx(GameObject fxPrefab)
        {
            if (fxPrefab == null)
            {
                return;
            }
            
            Destroy(_fxInstance);
            _fxInstance = Instantiate(fxPrefab);
            _fxInstance.transform.SetParent(_fxParent);
            _fxInstance.transform.localPosition = Vector3.zero;
            _fxInstance.transform.localScale = Vector3.one;
        }
    }
}
