/*
 * Connects the shared IAP manager singleton to the game's character and in-app settings. Init
 * wires the store events and starts the manager with product definitions taken from InAppSettings.
 * When the store reports success, a snapshot of every configured product is cached as JSON in
 * ZPlayerPrefs, and IsPricesLoaded becomes true. Ownership queries read that cache, except
 * character checks, which also consult live store products and album progress. Purchases pass
 * through LaunchBuy's guards, and results leave through PurchaseProcessCompleted. A
 * parental-control request waits until a gameplay interface is open, and its window then continues
 * or cancels the pending transaction. Init must run before restoring or buying.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRARITEC.Config;
using DRARITEC.IAP;
using DRARITEC.TimeManagement;
using DRARITEC.Album;
using DRARITEC.UI;
using UnityDI;
using UnityEngine;
using Newtonsoft.Json;
using DRARITEC.Banner;

namespace DRARITEC.DormeNo.InAppPurchase
{
    public class InAppPurchases : IInAppPurchases
    {
        private readonly string ValidationAppId = "YOUR_VALIDATION_APP_ID";
        private readonly string GooglePlayPublicKey =
            "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
        
        private IIAPManager _inapManager;
        private ParentControlWindow _parentControlWindow;

        /// <summary>
        /// Both events start with an empty handler, so Invoke works even when nothing outside has
        /// subscribed.
        /// </summary>
        public event Action InitFinished = () => { };
        public event Action<bool> RestoreFinished = _ => { };

        private string _productPricesKey = "ProductPricesKey";
        /// <summary>
        /// Unlike the two events above, this one has no empty default and is invoked directly, so a
        /// subscriber must be attached before a purchase result arrives; PurchaseProcessor.Init
        /// adds one.
        /// </summary>
        public event Action<PurchaseResult, string> PurchaseProcessCompleted;

        [Dependency]
        public InAppSettings InAppSettings { private get; set; }

        [Dependency]
        public ICurrentTimeProvider CurrentTimeProvider { private get; set; }
        [Dependency]
        public DRARITEC.Banner.BannerManager BannerManager { get; set; }
        [Dependency]
        public AlbumState AlbumState { get; set; }

        [Dependency]
        public BaseUiController UiController { get; set; }

        public IEnumerable<CharacterSetting> ProductInfos
        {
            get { return InAppSettings.CharacterSettings; }
        }

        /// <summary>
        /// Every read deserializes the stored JSON again, so each caller gets its own list. It
        /// returns null when nothing has been stored yet. The setter serializes the list and calls
        /// ZPlayerPrefs.Save at once, so the cache is written as soon as prices are recalculated.
        /// </summary>
        public IList<PriceInfo> ProductPrices
        {
            get
            {
                var productPricesJson = ZPlayerPrefs.GetString(_productPricesKey);
                if (string.IsNullOrEmpty(productPricesJson))
                {
                    return null;
                }
                return
                    JsonUtils.GetObjectFromJson<IList<PriceInfo>>(productPricesJson, TypeNameHandling.None,
                        new DictionaryFriendlyContractResolver());
            }
            private set
            {
                var json = JsonUtils.GetJsonString(value, TypeNameHandling.All, new DictionaryFriendlyContractResolver());
                ZPlayerPrefs.SetString(_productPricesKey, json);
                ZPlayerPrefs.Save();
            }
        }

        public bool IsPricesLoaded { get; private set; }

        public bool IsDebugBuy { get; set; }

        /// <summary>
        /// Store event handlers are attached before InitCallExpression calls the manager's Init, so
        /// they are in place for its outcome. A null InAppSettings is only logged, and execution
        /// continues into InitCallExpression.
        /// </summary>
        public void Init()
        {
            IsDebugBuy = false;
            _inapManager = IAPManager.Instance;
            _inapManager.InitSucceeded += OnStoreInited;
            _inapManager.InitFailed += OnStoreInitFailed;
            _inapManager.RestoreSucceeded += () => RestoreFinished.Invoke(true);
            _inapManager.RestoreFailed += () => RestoreFinished.Invoke(false);

            if (InAppSettings == null)
                Debug.LogError("InAppSettings is null");
            
            InitCallExpression();
            
        }

        public void RestorePurchases()
        {
            // Both guards log and return without raising RestoreFinished, so callers waiting on
            // that event get no answer in these cases.
            if (!_inapManager.Inited)
            {
                Debug.LogError("IAP is not inited");
                return;
            }
            if (_inapManager.RestoreInProgress)
            {
                Debug.LogError("Restore in progress");
                return;
            }
            _inapManager.RestorePurchases();
        }

        /// <summary>
        /// Reads only the cached price list, so the answer is false until store initialization has
        /// completed, because GetPriceInfoByType returns null while IsPricesLoaded is false.
        /// </summary>
        public bool IsPurchasedInApp(InAppType inAppType)
        {
            var product = GetPriceInfoByType(inAppType);
            return product != null && product.IsPurchased;
        }

        /// <summary>
        /// The checks run in a fixed order. The debug flag comes first, then Yara is always
        /// unlocked, then Kuba and Kino depend on album progress. Characters without a matching
        /// setting count as unlocked. Next the live store products for the character's own setting
        /// and the All and CharsDiscount bundles are scanned. Last, the cached prices are used as a
        /// fallback.
        /// </summary>
        public bool IsPurchasedCharacter(CharacterType characterType)
        {
            if (IsDebugBuy)
                return true;
            
            // Looked up before the early returns, but the result is used only in the final
            // fallback line.
            var productCild = GetPriceInfoByCharacter(characterType);

            if (characterType == CharacterType.Yara)
                return true;

            if (characterType == CharacterType.Kuba)
                return this.AlbumState.IsFilled;
            
            if (characterType == CharacterType.Kino)
                return this.AlbumState.IsFilledForKino;

            var products = _inapManager.GetProducts();
           
            // Settings are matched to characters by enum member name, so a character counts as a
            // product only when InAppType has a member spelled the same as the CharacterType
            // value.
            var chSets = InAppSettings.CharacterSettings.Any(cs => cs.InAppType.ToString() == characterType.ToString());

            if (!chSets)
            {
                return true;
            }
            
            // Keeps the character's own setting plus every All and CharsDiscount bundle setting,
            // in asset order. Example: for Mila, if the store product behind the All setting is
            // purchased, the loop below returns true when it reaches that entry.
            var productsSettings = InAppSettings.CharacterSettings.Where(ch => ch.InAppType.ToString() == characterType.ToString() || ch.InAppType == InAppType.All || ch.InAppType == InAppType.CharsDiscount).ToList();
            
            foreach (CharacterSetting isCharacterBoughtSetting in productsSettings)
            {
                var product = products.FirstOrDefault(p => p.Id == isCharacterBoughtSetting.StoreId);
                // A Martik or Willy setting whose store product exists decides the answer
                // outright, even when that answer is false. For those characters, a bundle setting
                // is consulted only if it comes earlier in the list, and the cached fallback is
                // not reached.
                if (product != null && isCharacterBoughtSetting.InAppType == InAppType.Martik)
                {
                    Debug.Log(string.Format("Martik product is purchased {0}", product.IsPurchased));
                    return product.IsPurchased;
                }
                if (product != null && isCharacterBoughtSetting.InAppType == InAppType.Willy)
                {
                    Debug.Log(string.Format("Willy product is purchased {0}", product.IsPurchased));
                    return product.IsPurchased;
                }
                if (product != null && product.IsPurchased)
                {
                    Debug.Log(string.Format("Unlock character {0} because product {1} is purchased ", characterType, product.Id));
                    return true;
                }
            }
            
            Debug.Log("No purchased products found");
            // The fallback uses cached data: a purchased All or CharsDiscount entry unlocks every
            // character, otherwise the character's own cached entry decides.
            var allPurch = GetPriceInfoByType(InAppType.All); 
            var discPurch = GetPriceInfoByType(InAppType.CharsDiscount);
            if ((allPurch != null && allPurch.IsPurchased) || (discPurch != null && discPurch.IsPurchased))
            {
                return true;
            }
            return productCild != null && productCild.IsPurchased;
        }
        
        /// <summary>
        /// True when any of the six listed in-app types is purchased according to the cached price
        /// list.
        /// </summary>
        public bool IsDonatPlayer()
        {
            if(IsPurchasedInApp(InAppType.All))
                return true;
            if(IsPurchasedInApp(InAppType.Chest))
                return true;
            if(IsPurchasedInApp(InAppType.Mila))
                return true;
            if(IsPurchasedInApp(InAppType.Tig))
                return true;
            if(IsPurchasedInApp(InAppType.Yara))
                return true;
            if(IsPurchasedInApp(InAppType.CharsDiscount))
                return true;
            
            return false;
        }

        /// <summary>
        /// Takes the first setting with the requested type, so duplicate types resolve to the
        /// earliest one, then finds the cached entry with the same StoreId. Returns null before
        /// prices load or when no setting has that type.
        /// </summary>
        public PriceInfo GetPriceInfoByType(InAppType inAppType)
        {
            if (IsPricesLoaded)
            {
                var settings = InAppSettings.CharacterSettings.ToList();
                var chSetting = settings
                    .FirstOrDefault(x => x.InAppType == inAppType);
                if (chSetting != null)
                {
                    var inAppPurchase = ProductPrices
                        .FirstOrDefault(x => x.StoreId == chSetting.StoreId);
                    return inAppPurchase;
                }
            }

            return null;
        }

        /// <summary>
        /// Maps a character to an in-app type by name. Example: CharacterType.Mila becomes the
        /// string "Mila", which parses to InAppType.Mila if that member is defined. Yara and names
        /// InAppType lacks give null.
        /// </summary>
        public PriceInfo GetPriceInfoByCharacter(CharacterType characterType)
        {
            if (characterType == CharacterType.Yara)
            {
                return null;
            }

            if (!Enum.IsDefined(typeof(InAppType), characterType.ToString()))
            {
                return null;
            }
            var inAppType = (InAppType)Enum.Parse(typeof(InAppType), characterType.ToString());
            var price = GetPriceInfoByType(inAppType);
            return price;
        }
        
        /// <summary>
        /// The product definitions come from InAppSettings.CharacterDefinitions, where each setting
        /// is marked consumable or not. All three purchase outcomes go to NotifyPurchaseFinished
        /// with their result code. PurchaseTimeProvider supplies the manager with time from
        /// CurrentTimeProvider.
        /// </summary>
        private void InitCallExpression()
        {
            var productInfos = InAppSettings.CharacterDefinitions.ToList();
            _inapManager.PurchaseSucceeded += p => NotifyPurchaseFinished(PurchaseResult.Succeeded, p);
            _inapManager.PurchaseCanceled += p => NotifyPurchaseFinished(PurchaseResult.Cancelled, p);
            _inapManager.PurchaseFailed += p => NotifyPurchaseFinished(PurchaseResult.Failed, p);
            _inapManager.NeedParentalControl += NotifyNeedParentalControl;
            
           
            _inapManager.Init(ValidationAppId,
                new PurchaseTimeProvider(CurrentTimeProvider),
                productInfos.ToArray());
        }

        /// <summary>
        /// When the open interface is not a gameplay one, showing the window waits for the next
        /// gameplay interface to open. The handler below then detaches itself, so the window opens
        /// once per request.
        /// </summary>
        private void NotifyNeedParentalControl(bool promoInApp)
        {
            if (!(UiController.OpenedInterface is BaseGameplayInterface))
            {
                UiController.InterfaceOpened += UiControllerOnInterfaceOpened;
                return;
            }
            ShowParentControl();
        }

        private void UiControllerOnInterfaceOpened(Interface iface)
        {
            if (iface is BaseGameplayInterface)
            {
                UiController.InterfaceOpened -= UiControllerOnInterfaceOpened;
                ShowParentControl();
            }
        }

        /// <summary>
        /// Each answer handler removes both subscriptions, so a single answer continues or cancels
        /// the pending transaction exactly once.
        /// </summary>
        private void ShowParentControl()
        {
            _parentControlWindow = UiController.OpenWindow("ParentControlWindow") as ParentControlWindow;
            _parentControlWindow.AgeConfirmed += ParentControlWndOnAgeConfirmed;
            _parentControlWindow.AgeFaild += ParentControlWndOnAgeFaild;
        }

        private void ParentControlWndOnAgeFaild()
        {
            _inapManager.CancelTransaction();
            _parentControlWindow.AgeConfirmed -= ParentControlWndOnAgeConfirmed;
            _parentControlWindow.AgeFaild -= ParentControlWndOnAgeFaild;
        }

        private void ParentControlWndOnAgeConfirmed()
        {
            _inapManager.ContinueTransaction();
            _parentControlWindow.AgeConfirmed -= ParentControlWndOnAgeConfirmed;
            _parentControlWindow.AgeFaild -= ParentControlWndOnAgeFaild;
        }

        public void StartBuyingProduct(string id)
        {
            LaunchBuy(id);
        }

        /// <summary>
        /// Expects at least one setting of the requested type; the first one found supplies the
        /// store id.
        /// </summary>
        public void StartBuyingInApp(InAppType inAppType)
        {
            var settings = InAppSettings.CharacterSettings.ToList();
            var id = settings.FirstOrDefault(x => x.InAppType == inAppType).StoreId;
            LaunchBuy(id);
        }

        /// <summary>
        /// Each guard logs and returns without raising PurchaseProcessCompleted, so a refused
        /// launch produces no purchase result. The guards reject three cases: the store is not
        /// initialized, a purchase is already running, or the id is unknown to the store.
        /// </summary>
        private void LaunchBuy(string id)
        {
            if (!_inapManager.Inited)
            {
                Debug.LogError("StartBuyingProduct called when sotr is not inited yet");
                return;
            }
            if (_inapManager.PurchaseInProgress)
            {
                Debug.LogError("StartBuyingProduct called when purchase process already running");
                return;
            }
            var product = _inapManager.GetProducts().FirstOrDefault(x => x.Id == id);
            if (product == null)
            {
                Debug.LogError("StartBuyingProduct called with product than is not exist in store");
                return;
            }
            _inapManager.LaunchPurchase(product);

        }

        /// <summary>
        /// Both init handlers are removed, so only the first outcome is handled. Prices are
        /// recalculated before IsPricesLoaded is set and InitFinished is raised, so listeners
        /// already see the cached data.
        /// </summary>
        private void OnStoreInited()
        {
            _inapManager.InitSucceeded -= OnStoreInited;
            _inapManager.InitFailed -= OnStoreInitFailed;
            RecalculateProductPrices();
            IsPricesLoaded = true;
            InitFinished.Invoke();
        }

        /// <summary>
        /// A failure leaves IsPricesLoaded false and InitFinished unraised, so ownership queries
        /// keep returning their not-loaded results.
        /// </summary>
        private void OnStoreInitFailed()
        {
        }

        /// <summary>
        /// Builds one entry per setting, in settings order. On an exception it logs the error and
        /// keeps the previously stored list. It stores the new list only when at least one setting
        /// exists, so an empty settings array leaves the old cache in place.
        /// </summary>
        private void RecalculateProductPrices()
        {
            var prefs = new List<PriceInfo>();
            try
            {
                if (!_inapManager.Inited)
                    return;

                var storeInAppPurchases = _inapManager.GetProducts().ToArray();
                var productInfos = InAppSettings.CharacterSettings.ToArray();
                foreach (var setting in productInfos)
                {
                    //get data from store
                    var storeData = storeInAppPurchases.FirstOrDefault(x => x.Id == setting.StoreId);
                    var productsPref= SetPriceInfo(storeData, setting.StoreId);
                    prefs.Add(productsPref);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("error while retrieving products. Error message: " + ex.Message+" "+ex.StackTrace);
                return;
            }

            if (prefs.Count>0)
            {
                ProductPrices = prefs;
            }
        }
        /// <summary>
        /// A product the store did not return still gets an entry with price 0, empty currency
        /// strings and IsPurchased false. This keeps one cached entry for every configured setting.
        /// </summary>
        private PriceInfo SetPriceInfo(IProduct fd, string storeId)
        {
            var _inAppPurchases = new PriceInfo();
            if(fd!=null)
            {
                _inAppPurchases = new PriceInfo()
                {
                    StoreId = storeId,
                    Price = fd.Price,
                    Currency = fd.Currency,
                    LocalizedPrice = fd.LocalizedPrice,
                    IsPurchased = fd.IsPurchased
                };
            }
            else
            {   
                Debug.LogError("cant find store data for product with id = " + storeId);
                  _inAppPurchases = new PriceInfo()
                {
                    StoreId = storeId,
                    Price = 0f,
                    Currency = string.Empty,
                    LocalizedPrice = string.Empty,
                    IsPurchased = false
                };
            }
            return _inAppPurchases;
        }

        /// <summary>
        /// Only the store id of the product is forwarded to subscribers.
        /// </summary>
        private void NotifyPurchaseFinished(PurchaseResult result, IProduct product)
        {
            Debug.Log("Purchase finished. Result: " + result + ". Product: " + product.Id);
            PurchaseProcessCompleted.Invoke(result, product.Id);
        }
    }
}
