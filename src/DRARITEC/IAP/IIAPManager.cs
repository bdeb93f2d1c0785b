namespace DRARITEC.IAP {
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Wraps store initialisation, purchases and restores; results arrive through events, not
    /// return values.
    /// </summary>
    public interface IIAPManager {
        event Action InitSucceeded;
        event Action InitFailed;

        event Action<IProduct> PurchaseSucceeded;
        event Action<IProduct> PurchaseFailed;
        event Action<IProduct> PurchaseCanceled;
        event Action<IProduct> PurchaseStatusUpdated;

        event Action RestoreSucceeded;
        event Action RestoreFailed;

        /// <summary>
        /// The bool is passed through to subscribers; its meaning is set by whoever raises the
        /// event.
        /// </summary>
        event Action<bool> NeedParentalControl;

        bool Inited { get; }
        /// <summary>
        /// Check this before LaunchPurchase or RestorePurchases, since only one of those processes
        /// may run at a time.
        /// </summary>
        bool PurchaseInProgress { get; }
        bool RestoreInProgress { get; }

        /// <summary>
        /// Must be called before GetProducts or LaunchPurchase return useful results; Inited
        /// reports success.
        /// </summary>
        void Init(string validationAppId, ITimeProvider timeProvider,
                  params ProductInfo[] productInfos);
        IEnumerable<IProduct> GetProducts();

        /// <summary>
        /// Initiates the purchase process.
        /// Result could be received through PurchaseSucceeded, PurchaseFailed or PurchaseCanceled.
        /// Different purchases couldn't be done at the same time.
        /// </summary>
        void LaunchPurchase(IProduct product);

        /// <summary>
        /// Initiates the restore process.
        /// Result could be received through RestoreSucceeded and RestoreFailed.
        /// Restore and purchase processes couldn't be done at the same time.
        /// </summary>
        void RestorePurchases();

        /// <summary>
        /// ContinueTransaction and CancelTransaction let a transaction that is waiting go on or be
        /// abandoned.
        /// </summary>
        void ContinueTransaction();

        void CancelTransaction();
    }
}
