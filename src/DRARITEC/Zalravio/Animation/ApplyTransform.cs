/*
 * Copies an origin transform's world position and rotation, plus its local scale, onto this object
 * every frame, in edit mode too. With no origin set, it logs at Start and then does nothing.
 */
using UnityEngine;

namespace DRARITEC.Zalravio.Animation
{
    [ExecuteInEditMode]
    public class ApplyTransform : MonoBehaviour
    {
        [SerializeField]
        private Transform _origin;

        public Transform Origin
        {
            set { _origin = value; }
        }

        public virtual void Start()
        {
            if (_origin == null)
            {
                Debug.LogError("Origin transform not set in " + name);
            }
        }

        public virtual void Update()
        {
            if (_origin == null)
                return;

            transform.position = _origin.position;
            transform.rotation = _origin.rotation;
            transform.localScale = _origin.localScale;
        }
    }
}
