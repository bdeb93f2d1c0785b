using System;

namespace DRARITEC.DormeNo.InAppPurchase
{
    /// <summary>
    /// A store product and what it unlocks.
    /// </summary>
    [Serializable]
    public class CharacterSetting
    {
        public InAppType InAppType;
        public string StoreId;
    }
}
