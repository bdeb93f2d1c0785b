/*
 * A marker component that gives an entry point in a location its Portals value, readable but not
 * settable from code.
 */
using UnityEngine;

namespace DRARITEC.DormeNo
{
    public class LocationEnter : MonoBehaviour
    {
        [SerializeField]
        private Portals _portal;

        public Portals Portal
        {
            get { return _portal; }
        }
    }
}
