/*
 * Describes a product to register by id and type, and converts it to the ProductDefinition that
 * Init adds to the Unity IAP configuration.
 */
using UnityEngine.Purchasing;

namespace DRARITEC.IAP
{
    public class ProductInfo
    {
        public ProductInfo(string id, ProductType type)
        {
            Id = id;
            ProductType = type;
        }

        public string Id { get; set; }

        /// <summary>
        /// Inside this namespace the name resolves to DRARITEC.IAP.ProductType, not the Unity enum
        /// imported above.
        /// </summary>
        public ProductType ProductType { get; set; }

        public ProductDefinition ToProductDefinition()
        {
            return new ProductDefinition(Id, GetUnityPurchasingType());
        }

        /// <summary>
        /// Consumable and NonConsumable map to the Unity types of the same name; any other value
        /// becomes Subscription.
        /// </summary>
        private UnityEngine.Purchasing.ProductType GetUnityPurchasingType()
        {
            if (ProductType == DRARITEC.IAP.ProductType.Consumable)
            {
                return UnityEngine.Purchasing.ProductType.Consumable;
            }
            if (ProductType == DRARITEC.IAP.ProductType.NonConsumable)
            {
                return UnityEngine.Purchasing.ProductType.NonConsumable;
            }
            return UnityEngine.Purchasing.ProductType.Subscription;
        }
    }
}
