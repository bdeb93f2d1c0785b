/*
 * Internal purchase bookkeeping, initialised with a time source and all product wrappers, then
 * told about purchases and consumptions and asked to sync.
 */
using System.Collections.Generic;

namespace DRARITEC.IAP {
    internal delegate void QueuedPaymentsCallback();
    internal interface IPurchaseStorage {
        /// <param name="products">Included both native and non-native products</param>
        void Init(ITimeProvider timeProvider, IEnumerable<ProductWrapper> products);

        void SyncPurchaseState();

        void ProductPurchased(ProductWrapper product);
        void ProductConsumed(ProductWrapper product);
    }
}
