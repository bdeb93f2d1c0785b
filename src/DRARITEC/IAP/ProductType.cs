namespace DRARITEC.IAP {
    /// <summary>
    /// Compatible with the ProductType enumeration from UnityEngine.Purchasing
    /// </summary>
    public enum ProductType {
        /// <summary>
        /// Consumable items are one-time use purchases.
        /// In-game currency is a typical example of a consumable purchase.
        /// </summary>
        Consumable = 0,

        /// <summary>
        /// These purchases are permanent for any particular user, and can be restored
        /// through the standard restoration process in IAPs that are not available elsewhere.
        /// Examples include non-consumable items in any game, and subscriptions in Google Play games.
        /// </summary>
        NonConsumable = 1,

        /// <summary>
        /// Values from 2 upward have no counterpart in UnityEngine.Purchasing, so casting them to
        /// that enum gives undefined members.
        /// </summary>
        Subscription1Week = 2,
        Subscription1Month = 3,
        Subscription3Months = 4,
        Subscription6Months = 5,
        Subscription1Year = 6
    }
}
