/*
 * Game-level purchase service. Init is paired with the InitFinished event, and purchases and
 * restores report back through PurchaseProcessCompleted and RestoreFinished rather than through
 * return values. Prices and ownership are queried by product, character or in-app type.
 */
using System;
using System.Collections.Generic;

namespace DRARITEC.DormeNo.InAppPurchase {
    public interface IInAppPurchases {
        event Action InitFinished;
        event Action<bool> RestoreFinished;
        event Action<PurchaseResult, String> PurchaseProcessCompleted;

        void Init ();
        bool IsPricesLoaded { get; }
        IEnumerable<CharacterSetting> ProductInfos { get; }
        IList<PriceInfo> ProductPrices { get; }
        void StartBuyingProduct (string id);
        void StartBuyingInApp (InAppType type);
        void RestorePurchases ();

        PriceInfo GetPriceInfoByCharacter (CharacterType characterType);
        PriceInfo GetPriceInfoByType (InAppType type);

        bool IsPurchasedCharacter (CharacterType characterType);
        bool IsPurchasedInApp (InAppType inAppType);

        bool IsDebugBuy { get; set;}

        bool IsDonatPlayer();
    }

    /// <summary>
    /// Succeeded is 0 and so is the default value of a PurchaseResult.
    /// </summary>
    public enum PurchaseResult {
        Succeeded,
        Failed,
        Cancelled
    }
}
