// Stand-in for Unity IAP (UnityEngine.Purchasing): a billing service that answers unpaid; only a test's StandInStore.SetPurchased makes a product purchased.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Every defined product is offered at $0.99; a purchase succeeds only for an id given a
    /// receipt through SetPurchased, whose static table all stores share.
    /// </summary>
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public enum PurchaseFailureReason { UserCancelled, DuplicateTransaction }

    public enum PurchaseProcessingResult { Complete, Pending }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }

        public string id { get; }
        public string storeSpecificId => id;
        public ProductType type { get; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
        public string localizedTitle { get; internal set; }
        public string localizedDescription { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
        public decimal localizedPrice { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        /// <summary>
        /// Always true here, while Unity reports what the store says.
        /// </summary>
        public bool availableToPurchase => true;
        public bool hasReceipt => receipt != null;
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        public Product[] all { get; internal set; }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product)
        {
            purchasedProduct = product;
        }

        public Product purchasedProduct { get; }
    }

    public interface IPurchasingModule { }

    public abstract class AbstractPurchasingModule : IPurchasingModule { }

    public class StandardPurchasingModule : AbstractPurchasingModule
    {
        private static readonly StandardPurchasingModule _instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance() => _instance;
    }

    public interface IStoreConfiguration { }

    public interface IGooglePlayConfiguration : IStoreConfiguration
    {
        void SetPublicKey(string key);
    }

    public interface IMicrosoftConfiguration : IStoreConfiguration
    {
        bool useMockBillingSystem { get; set; }
    }

    public interface IAppleConfiguration : IStoreConfiguration
    {
        string appReceipt { get; }
    }

    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
        void RegisterPurchaseDeferredListener(Action<Product> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    /// <summary>The store settings of one builder; the stand-in store has no app receipt.</summary>
    internal class StoreConfiguration : IGooglePlayConfiguration, IMicrosoftConfiguration, IAppleConfiguration
    {
        public string PublicKey;
        public bool useMockBillingSystem { get; set; }
        public string appReceipt => null;
        public void SetPublicKey(string key) => PublicKey = key;
    }

    public class ConfigurationBuilder
    {
        private readonly StoreConfiguration _configuration = new StoreConfiguration();
        internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();

        /// <summary>
        /// The modules passed in are ignored.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

        public T Configure<T>() where T : IStoreConfiguration => (T) (object) _configuration;

        public ConfigurationBuilder AddProducts(IEnumerable<ProductDefinition> products)
        {
            Products.AddRange(products);
            return this;
        }
    }

    public abstract class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Debug.Log("[Store stand-in] Initialize: " + string.Join(", ", builder.Products.Select(p => p.id)));
            var store = new StandInStore(listener, builder.Products);
            // OnInitialized runs before Initialize returns and OnInitializeFailed never does,
            // while Unity reports initialization later and can fail.
            listener.OnInitialized(store, store);
        }
    }

    /// <summary>
    /// The store behind the controller: every product is offered, none is paid. A purchase fails as
    /// cancelled unless a test has called SetPurchased for the product, which then comes through
    /// ProcessPurchase with the test's receipt.
    /// </summary>
    public class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        private static readonly Dictionary<string, string> _receipts = new Dictionary<string, string>();
        private readonly IStoreListener _listener;

        internal StandInStore(IStoreListener listener, IEnumerable<ProductDefinition> definitions)
        {
            _listener = listener;
            products = new ProductCollection { all = definitions.Select(CreateProduct).ToArray() };
        }

        /// <summary>Stand-in only, for tests: the store holds a paid purchase (receipt) of the product; null takes it back.</summary>
        public static void SetPurchased(string productId, string receipt)
        {
            if (receipt == null)
            {
                _receipts.Remove(productId);
            }
            else
            {
                _receipts[productId] = receipt;
            }
        }

        public ProductCollection products { get; }

        private static Product CreateProduct(ProductDefinition definition)
        {
            // A receipt set before Initialize makes the product start with hasReceipt true.
            _receipts.TryGetValue(definition.id, out var receipt);
            return new Product
            {
                definition = definition,
                receipt = receipt,
                transactionID = receipt == null ? null : "standin." + definition.id,
                metadata = new ProductMetadata
                {
                    localizedTitle = definition.id,
                    localizedDescription = string.Empty,
                    localizedPrice = 0.99m,
                    localizedPriceString = "$0.99",
                    isoCurrencyCode = "USD"
                }
            };
        }

        public void InitiatePurchase(Product product)
        {
            Debug.Log("[Store stand-in] InitiatePurchase: " + product.definition.id);
            // Without a receipt the purchase fails as UserCancelled; with one, ProcessPurchase
            // runs at once and its result is ignored.
            if (!_receipts.TryGetValue(product.definition.id, out var receipt))
            {
                _listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
                return;
            }

            product.receipt = receipt;
            product.transactionID = "standin." + product.definition.id;
            _listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        public void ConfirmPendingPurchase(Product product)
        {
            Debug.Log("[Store stand-in] ConfirmPendingPurchase: " + product.definition.id);
        }

        public T GetExtension<T>() where T : IStoreExtension => (T) (object) this;

        public void RestoreTransactions(Action<bool> callback)
        {
            Debug.Log("[Store stand-in] RestoreTransactions");
            // Reports success at once and replays no purchases, unlike Unity on Apple, which sends
            // restored purchases through ProcessPurchase.
            callback(true);
        }

        /// <summary>
        /// The callback is dropped, so no purchase is ever reported as deferred.
        /// </summary>
        public void RegisterPurchaseDeferredListener(Action<Product> callback)
        {
        }
    }
}
