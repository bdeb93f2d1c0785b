/*
 * Store product as seen by the game: id, purchase state, localized texts and price, transaction id
 * and ProductType.
 */
namespace DRARITEC.IAP {
    public interface IProduct {
        string Id { get; }
        bool CanBePurchased { get; }
        bool IsPurchased { get; }

        string LocalizedTitle { get; }
        string LocalizedDescription { get; }
        string LocalizedPrice { get; }
        string Currency { get; }
        float Price { get; }

        string TransactionId { get; }

        ProductType ProductType { get; }

        string MRGSParam1 { get; }
        string MRGSParam2 { get; }
    }
}
