/*
 * A ScriptableObject asset, made from the DB/OfferConfig menu, that holds one offer entry whose
 * Icons are an array of sprites.
 */
using System;
using UnityEngine;

namespace DRARITEC.DormeNo
{
    /// <summary>
    /// Art of the offers.
    /// </summary>
    [CreateAssetMenu(menuName = "DB/OfferConfig")]
    public class OfferConfig : ScriptableObject
    {
        [Serializable]
        public class OfferEntry
        {
            public Sprite[] Icons;
        }

        public OfferEntry IMooltOffer;
    }
}
