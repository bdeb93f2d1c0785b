/*
 * Raises Destroying with this component and then destroys its GameObject, so listeners can release
 * their references first.
 */
using System;
using UnityEngine;

namespace DRARITEC.DormeNo
{
    public class SelfDestroy : MonoBehaviour
    {
        public event Action<SelfDestroy> Destroying;

        public void Destroy()
        {
            if(Destroying != null)
                Destroying(this);

            Destroy(gameObject);
        }
    }
}
