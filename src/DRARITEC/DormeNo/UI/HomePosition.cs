/*
 * Plain marker component pairing a location with a character and a held flag.
 */
using UnityEngine;

namespace DRARITEC.DormeNo.UI
{
    public class HomePosition : MonoBehaviour
    {
        public Locations Location;
        public CharacterType Character { get; set; }
        public bool IsHolded;
    }
}
