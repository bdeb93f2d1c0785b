/*
 * Combines a ProductInfo's id and type with the store Product that OnInitialized attaches later.
 * It exposes store metadata to clients, plus purchase state that the manager and storage write.
 */
using System.Text;
using UnityEngine.Purchasing;

namespace DRARITEC.IAP
{
    internal class ProductWrapper : IProduct
    {
        private readonly ProductInfo _productInfo;
        /// <summary>
        /// Null until OnInitialized finds a matching store product.
        /// </summary>
        private Product _product;
        private string _receipt;

        public ProductWrapper(ProductInfo productInfo)
        {
            _productInfo = productInfo;
        }

        public string Id { get { return _productInfo.Id; } }

        /// <summary>
        /// The metadata getters return null before a store Product is attached; Price returns -1
        /// instead.
        /// </summary>
        public string LocalizedTitle { get { return _product == null ? null : _product.metadata.localizedTitle; } }

        public string LocalizedDescription { get { return _product == null ? null : _product.metadata.localizedDescription; } }

        public string LocalizedPrice { get { return _product == null ? null : _product.metadata.localizedPriceString; } }

        public string Currency { get { return _product == null ? null : _product.metadata.isoCurrencyCode; } }

        /// <summary>
        /// Converts the store's price to float, so precision can be lost; -1 means no store
        /// Product.
        /// </summary>
        public float Price { get { return _product == null ? -1 : (float)_product.metadata.localizedPrice; } }
        public string TransactionId { get { return _product == null ? null : _product.transactionID; } }

        public ProductType ProductType { get { return _productInfo.ProductType; } }
        /// <summary>
        /// True only with a store Product attached, the store reporting it available, and no
        /// current ownership.
        /// </summary>
        public bool CanBePurchased { get { return _product != null && _product.availableToPurchase && !IsPurchased; } }
        /// <summary>
        /// Set by the purchase storage; the wrapper itself never changes it.
        /// </summary>
        public bool IsPurchased { get; set; }
        public string Receipt { get; set; }
        public Product Product { get { return _product; } set { this._product = value; } }

        /// <summary>
        /// True for every type other than Consumable and NonConsumable, the same split ProductInfo
        /// uses for Subscription.
        /// </summary>
        public bool IsSubscription
        {
            get { return this.ProductType != global::DRARITEC.IAP.ProductType.Consumable && this.ProductType != global::DRARITEC.IAP.ProductType.NonConsumable; }
        }
        /// <summary>
        /// Both are filled from the receipt in IAPManager.FillMRGSParams before validation.
        /// </summary>
        public string MRGSParam1 { get; set; }
        public string MRGSParam2 { get; set; }


        /// <summary>
        /// Builds a multi-line description used in purchase logs; store fields print empty before a
        /// Product is attached.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();

            sb.AppendLine("Id: " + Id);
            sb.AppendLine("Can be purchased: " + CanBePurchased);
            sb.AppendLine("Is purchased: " + IsPurchased);
            sb.AppendLine("Localized title: " + LocalizedTitle);
            sb.AppendLine("Localized description: " + LocalizedDescription);
            sb.AppendLine("Localized price: " + LocalizedPrice);
            sb.AppendLine("Currency: " + Currency);
            sb.AppendLine("Price: " + Price);
            sb.AppendLine("Transaction id: " + TransactionId);
            sb.AppendLine("ProductType: " + ProductType);

            return sb.ToString();
        }
    }
}
