/*
 * Wraps Unity IAP as one long-lived component: Init builds product wrappers and the purchase
 * storage, configures the purchasing module and starts UnityPurchasing.Initialize, whose result
 * arrives through the IStoreListener methods. LaunchPurchase pings the validation server before
 * asking the store controller to buy, and the store delivers purchases to ProcessPurchase, which
 * returns Pending. The confirmation waits for an asynchronous PurchaseValidator check; a success
 * updates storage and raises client events. PurchaseInProgress separates purchases started here
 * from store deliveries with none pending, and a non-null _restorer marks a restore whose
 * validations it counts. LaunchPurchase and RestorePurchases throw until OnInitialized has set
 * Inited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

namespace DRARITEC.IAP
{
    /// <summary>
    /// Registered as the IStoreListener in Init, so Unity IAP calls the explicitly implemented
    /// listener methods below on this instance.
    /// </summary>
    internal class IAPManager : MonoBehaviour, IStoreListener, IIAPManager
    {
        /// <summary>
        /// Lazily created by Instance and never reset here; IsInstanceAlive reads it without
        /// creating one.
        /// </summary>
        private static IAPManager _instance;

        /// <summary>
        /// Assigned only in OnInitialized, so it is null until Inited becomes true.
        /// </summary>
        private IStoreController _storeController;
        /// <summary>
        /// Also assigned in OnInitialized. It backs RestorePurchases and the deferred-purchase
        /// listener.
        /// </summary>
        private IAppleExtensions _appleExtensions;
        private PurchaseValidator _validator;
        /// <summary>
        /// Non-null only between RestorePurchases and OnTransactionsRestored. RestoreInProgress and
        /// the validation callback in ProcessPurchase both read it.
        /// </summary>
        private PurchaseRestorer _restorer;
        /// <summary>
        /// Keyed by product id. CreateProducts fills it with Dictionary.Add, so two ProductInfos
        /// with the same id make Init throw.
        /// </summary>
        private Dictionary<string, ProductWrapper> _products;
        /// <summary>
        /// Sets the wrappers' IsPurchased flags on init, on sync and after purchases and
        /// consumption.
        /// </summary>
        private IPurchaseStorage _storage;
        private ITimeProvider _timeProvider;

        public event Action InitSucceeded;
        public event Action InitFailed;
        public event Action<IProduct> PurchaseSucceeded;
        public event Action<IProduct> PurchaseFailed;
        public event Action<IProduct> PurchaseCanceled;
        public event Action<IProduct> PurchaseStatusUpdated;
        public event Action RestoreSucceeded;
        public event Action RestoreFailed;
        public event Action<bool> NeedParentalControl;

        public bool Inited { get; private set; }
        /// <summary>
        /// Set in LaunchPurchase and cleared when the ping fails, in OnPurchaseFailed and at the
        /// end of a validation callback. ProcessPurchase uses it to choose between
        /// PurchaseSucceeded/PurchaseFailed and PurchaseStatusUpdated.
        /// </summary>
        public bool PurchaseInProgress { get; private set; }
        public bool RestoreInProgress => _restorer != null;

        /// <summary>
        /// The first access creates a GameObject carrying this component, and Awake then keeps it
        /// across scene loads. PurchaseValidator also goes through Instance to run its coroutines.
        /// </summary>
        public static IIAPManager Instance
        {
            get
            {
                // Unity's overloaded equality treats a destroyed component as null, so a destroyed
                // instance is replaced by a new one here.
                if (_instance == null)
                {
                    var go = new GameObject("IAPManager");
                    _instance = go.AddComponent<IAPManager>();
                }

                return _instance;
            }
        }

        /// <summary>
        /// "__Internal" binds these externs to functions linked into the app binary itself, as on
        /// iOS, rather than to a separate library.
        /// </summary>
        [DllImport("__Internal", EntryPoint = "__qp_setQueuedPaymentsCallback")]
        private static extern void __qp_setQueuedPaymentsCallback(QueuedPaymentsCallback handler);
        [DllImport("__Internal", EntryPoint = "__qp_continueQueuedPayments")]
        private static extern void __qp_continueQueuedPayments();
        [DllImport("__Internal", EntryPoint = "__qp_hasQueuedPayments")]
        private static extern bool __qp_hasQueuedPayments();
        [DllImport("__Internal", EntryPoint = "__qp_cancelQueuedPayments")]
        private static extern void __qp_cancelQueuedPayments();

        /// <summary>
        /// Forwards to the native function, so it only works where that symbol is linked in.
        /// </summary>
        public bool HasQueuedPurchases()
        {
            return __qp_hasQueuedPayments();
        }

        public static bool IsInstanceAlive()
        {
            return _instance != null;
        }

        public void Awake()
        {
            // Keeps the GameObject, and with it the running validation coroutines, alive when
            // scenes change.
            DontDestroyOnLoad(this);
        }        

        /// <summary>
        /// The order matters: the time provider must be stored before CreateProducts, because
        /// storage.Init receives it. The wrappers must also exist before
        /// UnityPurchasing.Initialize, so that OnInitialized can attach store Products to them.
        /// </summary>
        public void Init(string validationAppId, ITimeProvider timeProvider, params ProductInfo[] productInfos)
        {
            _validator = new PurchaseValidator(validationAppId);
            _timeProvider = timeProvider;

            _storage = new AndroidPurchaseStorage();

            CreateProducts(productInfos);

            var module = StandardPurchasingModule.Instance();
            var builder = ConfigurationBuilder.Instance(module);
            // Debug builds use the mock billing system for the Microsoft store configuration;
            // release builds use the real one.
            builder.Configure<IMicrosoftConfiguration>().useMockBillingSystem = Debug.isDebugBuild;

            // The Google Play public key is the base64 text of the bytes GooglePlayTangle.Data
            // returns.
            var publicKey = System.Convert.ToBase64String(GooglePlayTangle.Data());
            builder.Configure<IGooglePlayConfiguration>().SetPublicKey(publicKey);
            
            // Each ProductInfo becomes a ProductDefinition with the same id and the type mapped by
            // ProductInfo.
            builder.AddProducts(productInfos.Select(p => p.ToProductDefinition()));

            // The call returns at once; the outcome comes back later through OnInitialized or
            // OnInitializeFailed.
            UnityPurchasing.Initialize(this, builder);
        }

        public void ContinueTransaction()
        {
        }

        public void CancelTransaction()
        {
        }

        /// <summary>
        /// Wraps each ProductInfo and lets the storage set the initial IsPurchased flags, then logs
        /// every id with its flag.
        /// </summary>
        private void CreateProducts(ProductInfo[] productInfos)
        {
            Debug.Log("[IAP] Creating products...");

            _products = new Dictionary<string, ProductWrapper>();
            foreach (var productInfo in productInfos)
            {
                var product = new ProductWrapper(productInfo);
                _products.Add(product.Id, product);
            }

            // Runs before the log loop, so the logged Purchased values are the ones the storage
            // decided.
            _storage.Init(_timeProvider, _products.Values);

            var sb = new StringBuilder();
            foreach (var pair in _products)
            {
                sb.AppendLine("Id: " + pair.Value.Id + ". Purchased: " + pair.Value.IsPurchased);
            }

            Debug.Log("[IAP] Products: " + Environment.NewLine + sb);
        }

        /// <summary>
        /// Three checks throw IAPException: not initialized, another purchase running, or the
        /// product not purchasable. The cast then requires the ProductWrapper instances handed out
        /// by GetProducts. The store is only asked to buy after a successful ping, and the result
        /// arrives in ProcessPurchase or OnPurchaseFailed.
        /// </summary>
        public void LaunchPurchase(IProduct product)
        {
            Debug.Log("[IAP] Starting purchase product " + product);

            if (!Inited)
            {
                throw new IAPException("IAP is not initialized");
            }

            if (PurchaseInProgress)
            {
                throw new IAPException("Purchase already in progress");
            }

            if (!product.CanBePurchased)
            {
                throw new IAPException("Product can't be purchased");
            }

            var wrapper = (ProductWrapper) product;
            // Set before the asynchronous ping, so a second call made while the ping runs already
            // throws.
            PurchaseInProgress = true;

            Debug.Log("[IAP] Initiating purchase for " + wrapper.Id + "...");

            _validator.Ping((success) =>
            {
                if (!success)
                {
                    // Cleared so a new purchase can start; the store never saw this attempt.
                    PurchaseInProgress = false;

                    if (PurchaseFailed != null)
                    {
                        PurchaseFailed(wrapper);
                    }

                    return;
                }

                _storeController.InitiatePurchase(wrapper.Product);
            });
        }        

        /// <summary>
        /// Creates a restorer and hands its callback to the Apple restore. Transactions the store
        /// re-delivers go through ProcessPurchase, which registers each validation with the
        /// restorer. The restorer reports back through OnTransactionsRestored.
        /// </summary>
        public void RestorePurchases()
        {
            if (!Inited)
            {
                throw new IAPException("IAP is not initialized");
            }
            if (RestoreInProgress)
            {
                throw new IAPException("Restore already in progress");
            }

            Debug.Log("[IAP] Restoring purchases...");

            _restorer = new PurchaseRestorer();
            // Subscribed before the restore starts, so a completion reported immediately is not
            // lost.
            _restorer.RestoreFinsihed += OnTransactionsRestored;

            _appleExtensions.RestoreTransactions(_restorer.OnTransactionsRestored);
        }

        /// <summary>
        /// Exposes the wrappers as IProduct; it needs Init to have run, since _products is created
        /// there.
        /// </summary>
        public IEnumerable<IProduct> GetProducts()
        {
            return _products.Values.Cast<IProduct>();
        }

        #region IStoreListener

        /// <summary>
        /// Stores the controller and extensions, attaches each store Product to its wrapper and
        /// syncs storage. It then marks the manager initialized, raises InitSucceeded and finally
        /// starts revalidation.
        /// </summary>
        void IStoreListener.OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            Debug.Log("[IAP] IAP initialized successfully");

            _storeController = controller;
            _appleExtensions = extensions.GetExtension<IAppleExtensions>();
            _appleExtensions.RegisterPurchaseDeferredListener(OnDeferred);

            // init products and their purchases
            foreach (var product in controller.products.all)
            {
                // Store products with no matching ProductInfo are only logged; their wrappers do
                // not exist, so nothing else refers to them.
                var wrapper = GetProductWrapperById(product.definition.id);
                if (wrapper != null)
                {
                    wrapper.Product = product;
                }
                else
                {
                    Debug.LogError("[IAP] Product definition not found for product \"" + product.definition.id + "\"");
                }
            }
            // Runs after the Products are attached, so the storage sees the store objects when it
            // recomputes the flags.
            _storage.SyncPurchaseState();

            // Set before InitSucceeded, so handlers can already call LaunchPurchase or
            // RestorePurchases.
            Inited = true;
            if (InitSucceeded != null)
            {
                InitSucceeded();
            }

            RevalidateProductsIfNeeded();
            Debug.Log("[IAP] IAP initialization finished");
        }

        /// <summary>
        /// Any product whose store Product has a receipt but whose storage flag is still false is
        /// checked again with the server. For example, a NonConsumable with a receipt but
        /// IsPurchased false is validated; on success the storage marks it purchased and
        /// PurchaseStatusUpdated is raised. Owned products and products without receipts are
        /// skipped.
        /// </summary>
        private void RevalidateProductsIfNeeded()
        {
            Debug.Log("[IAP] Revalidating products");

            foreach (var pair in _products)
            {
                var wrapper = pair.Value;
                if (!wrapper.Product.hasReceipt || wrapper.IsPurchased)
                {
                    Debug.Log("[IAP] Skip revalidating product " + wrapper.Id);
                    continue;
                }

                Debug.Log("[IAP] Revalidating product " + wrapper.Id);
                _validator.ValidatePurchase(wrapper, success =>
                {
                    if (success)
                    {
                        _storage.ProductPurchased(wrapper);

                        // Handler exceptions are caught and logged, so a failing handler does not
                        // abort the validation coroutine that runs this callback.
                        try
                        {
                            if (PurchaseStatusUpdated != null)
                            {
                                PurchaseStatusUpdated(wrapper);
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.LogError("[IAP] Exception in client code: " + e);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Only logs the reason and raises InitFailed; Inited stays false, so purchase and restore
        /// calls keep throwing.
        /// </summary>
        void IStoreListener.OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.Log("[IAP] Billing failed to initialize!");
            switch (error)
            {
                case InitializationFailureReason.AppNotKnown:
                    Debug.LogError("[IAP] Is your App correctly uploaded on the relevant publisher console?");
                    break;
                case InitializationFailureReason.PurchasingUnavailable:
                    Debug.Log("[IAP] Billing disabled!");
                    break;
                case InitializationFailureReason.NoProductsAvailable:
                    Debug.Log("[IAP] No products available for purchase!");
                    break;
            }

            if (InitFailed != null)
            {
                InitFailed();
            }
        }

        /// <summary>
        /// Unknown ids are confirmed and completed at once. For known ids the receipt fields are
        /// extracted, a running restore is told a validation started, and server validation begins.
        /// The method returns Pending, and the transaction is confirmed inside the callback once
        /// the server answers, whether it succeeded or failed.
        /// </summary>
        PurchaseProcessingResult IStoreListener.ProcessPurchase(PurchaseEventArgs args)
        {
            var product = args.purchasedProduct;

            // parse product id
            var productId = product.definition.id;
            Debug.Log("[IAP] Process purchase: " + productId + ". Has receipt: " + product.hasReceipt +
                      ". Available to purchase: " + product.availableToPurchase);
            var wrapper = GetProductWrapperById(productId);
            if (wrapper == null)
            {
                Debug.Log("[IAP] Unknown product: " + productId);
                // Finishing unknown products here keeps the store from holding them as unfinished
                // transactions.
                _storeController.ConfirmPendingPurchase(product);
                return PurchaseProcessingResult.Complete;
            }

            // Reads the receipt's Payload JSON; a receipt without the expected keys throws here,
            // before validation starts.
            FillMRGSParams(wrapper);

            // Registering the id makes the restorer wait for this validation before it reports
            // completion.
            if (_restorer != null)
            {
                _restorer.PurchaseValidationStarted(wrapper);
            }

            _validator.ValidatePurchase(wrapper, success =>
                                                  {
                                                      if (!success)
                                                      {
                                                          // Failure is reported only for a purchase started
                                                          // through LaunchPurchase while no restore runs;
                                                          // other failed validations are just confirmed.
                                                          if (_restorer == null && PurchaseFailed != null && PurchaseInProgress)
                                                          {
                                                              PurchaseFailed(wrapper);
                                                          }
                                                      }
                                                      else
                                                      {
                                                          // The storage is updated before the events, so
                                                          // handlers already see the new IsPurchased value.
                                                          _storage.ProductPurchased(wrapper);

                                                          try
                                                          {
                                                              // notify client
                                                              if (PurchaseInProgress)
                                                              {
                                                                  if (PurchaseSucceeded != null)
                                                                  {
                                                                      if (wrapper.IsPurchased)
                                                                      {
                                                                          Debug.Log("[IAP] Notify purchase succeeded: " +
                                                                                    wrapper.Id);
                                                                          NotifyPurchaseSucceeded(wrapper);
                                                                      }
                                                                      else
                                                                      {
                                                                          Debug.LogWarning(
                                                                                           "[IAP] Purchase processed as succeeded, but is purchased = false: " +
                                                                                           wrapper);
                                                                      }
                                                                  }
                                                                  else
                                                                  {
                                                                      Debug.LogError(
                                                                                     "[IAP] ********* PurchaseSucceeded callback not set!!! ********* " +
                                                                                     wrapper.Id);
                                                                  }
                                                              }
                                                              else if (PurchaseStatusUpdated != null)
                                                              {
                                                                  PurchaseStatusUpdated(wrapper);
                                                              }
                                                          }
                                                          catch (Exception e)
                                                          {
                                                              Debug.LogError("[IAP] Exception in client code: " + e);
                                                              return;
                                                          }

                                                          // Consumables are reset after the client was
                                                          // notified, so CanBePurchased, which requires
                                                          // IsPurchased false, allows buying them again.
                                                          if (wrapper.ProductType == ProductType.Consumable)
                                                          {
                                                              _storage.ProductConsumed(wrapper);
                                                          }
                                                      }

                                                      // Confirms both valid and invalid transactions, then
                                                      // clears the flag for the next purchase.
                                                      _storeController.ConfirmPendingPurchase(wrapper.Product);
                                                      PurchaseInProgress = false;

                                                      if (_restorer != null)
                                                      {
                                                          // Removes this id from the restorer's pending list,
                                                          // which can complete the restore.
                                                          _restorer.PurchaseValidationFinished(wrapper, success);
                                                      }
                                                  });

            // Pending tells Unity IAP to keep the transaction open until ConfirmPendingPurchase is
            // called in the callback above.
            return PurchaseProcessingResult.Pending;
        }

        /// <summary>
        /// Callers check for a null handler first; this only stops a handler exception from
        /// propagating.
        /// </summary>
        private void NotifyPurchaseSucceeded(ProductWrapper wrapper)
        {
            try
            {
                PurchaseSucceeded(wrapper);
            }
            catch (Exception ex)
            {
                Debug.LogError("[IAP] Exception in PurchaseSucceeded: " + ex);
            }
        }

        /// <summary>
        /// The flag is cleared before the lookup, so even an unknown product ends the running
        /// purchase. A user cancel raises PurchaseCanceled, a duplicate transaction is rechecked
        /// with the server, and every other reason raises PurchaseFailed.
        /// </summary>
        void IStoreListener.OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            Debug.LogWarning("[IAP] Purchase failed: " + product.definition.id + ". Reason: " + failureReason);
            var wrapper = GetProductWrapperById(product.definition.id);

            PurchaseInProgress = false;

            if (wrapper == null)
            {
                Debug.LogError("[IAP] Unknown product: " + product.definition.id);
                return;
            }

            switch (failureReason)
            {
                case PurchaseFailureReason.UserCancelled:
                    if (PurchaseCanceled != null)
                    {
                        PurchaseCanceled(wrapper);
                    }
                    break;
                case PurchaseFailureReason.DuplicateTransaction:
                    Debug.LogWarning("[IAP] Purchase is " + failureReason);
                    // For a duplicate transaction, the server's answer decides between
                    // PurchaseSucceeded and PurchaseFailed; the storage is not updated on this
                    // path.
                    _validator.ValidatePurchase(wrapper, success =>
                    {
                        if (success)
                        {
                            if (PurchaseSucceeded != null)
                            {
                                PurchaseSucceeded(wrapper); // trying also to call PurchaseSucceeded even if purchase failed, once its receipt is validated (in case of reconnection for example)
                            }
                        }
                        else if (PurchaseFailed != null)
                        {
                            PurchaseFailed(wrapper);
                        }
                    });
                    break;
                default:
                    if (PurchaseFailed != null)
                    {
                        PurchaseFailed(wrapper);
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns null instead of throwing for unknown ids; every caller checks for null.
        /// </summary>
        private ProductWrapper GetProductWrapperById(string id)
        {
            ProductWrapper result;
            if (_products.TryGetValue(id, out result))
            {
                return result;
            }
            return null;
        }

        #endregion

        /// <summary>
        /// Deferred purchases are only logged; PurchaseInProgress keeps its current value.
        /// </summary>
        private void OnDeferred(Product item)
        {
            Debug.Log("[IAP] Purchase deferred: " + item.definition.id);
        }

        /// <summary>
        /// Unsubscribes and clears _restorer before raising events, so RestoreInProgress is already
        /// false and handlers may start another restore.
        /// </summary>
        private void OnTransactionsRestored(bool success)
        {
            _restorer.RestoreFinsihed -= OnTransactionsRestored;
            _restorer = null;

            if (success)
            {
                Debug.Log("[IAP] Transactions restored successfully");
                if (RestoreSucceeded != null)
                {
                    RestoreSucceeded();
                }
            }
            else
            {
                Debug.Log("[IAP] Restore transactions failed");
                if (RestoreFailed != null)
                {
                    RestoreFailed();
                }
            }
        }

        /// <summary>
        /// The attribute lets native code call this static method in an ahead-of-time compiled
        /// build; the method must be static for that.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(QueuedPaymentsCallback))]
        private static void QueuedPaymentsHandler()
        {
            Debug.Log("[IAP] Queued payments found!");

            // Goes through Instance, so a component is created if none exists yet.
            var component = (IAPManager) Instance;

            // don't show parental control if purchase is in progress
            if (component.PurchaseInProgress)
            {
                return;
            }

            var callback = component.NeedParentalControl;
            if (callback != null)
            {
                // Raises NeedParentalControl with true when no purchase is running.
                callback(true);
            }
        }
          
        
        /// <summary>
        /// Parses the receipt as JSON, then parses its "Payload" value as JSON again, and copies
        /// the "json" and "signature" strings onto the wrapper. A missing key throws
        /// KeyNotFoundException.
        /// </summary>
        private void FillMRGSParams(ProductWrapper product)
        {
            Dictionary<string, object> jsonObject = JsonConvert.DeserializeObject<Dictionary<string, object>>(product.Product.receipt);
            Dictionary<string, string> internalJsonObject = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonObject["Payload"].ToString());
            product.MRGSParam1 = internalJsonObject["json"];
            product.MRGSParam2 = internalJsonObject["signature"];
            Debug.Log(string.Format("MRGS FillMRGSParams(): param1: {0}\nparam2: {1}", product.MRGSParam1, product.MRGSParam2));
        }

        private static string PrettifyJson(string json)
        {
            var parsedJson = JsonConvert.DeserializeObject(json);
            return JsonConvert.SerializeObject(parsedJson, Formatting.Indented);
        }
    }
}
