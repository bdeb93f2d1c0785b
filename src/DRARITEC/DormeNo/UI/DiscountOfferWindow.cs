/*
 * Window that offers a discounted character pack for purchase. Init logs a show event with the
 * days played and fills in the price texts. The take-offer button starts the in-app purchase,
 * opens a loading window and subscribes to the purchase processor's success and failure events.
 * Whichever of the two arrives goes through StopLoading, which removes both handlers and closes
 * this window and the loading window. On success, a store id containing "allchars" also adds three
 * premium sticker packs to the album; on failure a localized alert is shown.
 */
using DRARITEC.Album;
using DRARITEC.DormeNo.InAppPurchase;
using DRARITEC.Model;
using DRARITEC.UI;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;
using UnityUi.Localization;

namespace DRARITEC.DormeNo.UI
{
    public class DiscountOfferWindow : Window
    {

        [SerializeField]
        private Text _price;

        [SerializeField]
        private Text _discount;

        private LoadingWindow _loading;

        private bool _isAgeConfirmed;

        [Dependency]
        public IInAppPurchases InAppPurchases { get; set; }

        [Dependency]
        public PurchaseProcessor PurchaseProcessor { get; set; }

        [Dependency]
        public Container Container { get; set; }

        [Dependency]
        public AlbumState AlbumState { get; set; }

        public void Init(string price, string discount)
        {
            IAPLoggingHelper.LogIAPEvent(IAPGroups.IAP, IAPLogKeys.char_pack_discount_show, ZPlayerPrefs.GetInt("DaysOfPlaying").ToString());
            _price.text = price;
            _discount.text = discount;
        }

        public override void Close()
        {
            // Runs on every close, including the one StopLoading makes after a purchase result, so
            // the static flag is cleared whether or not anything was bought.
            OfferController.IsShowOfferOnStart = false;
            base.Close();
        }

        public void TakeOfferClick()
        {
            ByCurrentInapp();
        }

        private void IsAgeConfirmed()
        {
            _isAgeConfirmed = true;
        }

        private void ParentControlWndClosed(Window wnd)
        {
            // Buys only when IsAgeConfirmed ran before this close. The flag is cleared first so
            // that a later close does not start a second purchase.
            if (_isAgeConfirmed)
            {
                _isAgeConfirmed = false;
                ByCurrentInapp();
            }
        }

        private void ByCurrentInapp()
        {
            InAppPurchases.StartBuyingInApp(InAppType.CharsDiscount);
            _loading = UIController.OpenWindow("LoadingCircle").GetComponent<LoadingWindow>();
            // Each call adds another subscription. StopLoading removes them, so the flow expects
            // one result per started purchase.
            PurchaseProcessor.ProductPurchased += AfterPurchase;
            PurchaseProcessor.PurchaseFaild += AfterFaild;
        }

        protected virtual void AfterPurchase(string storeId)
        {
            StopLoading();
            IAPLoggingHelper.LogIAPEvent(IAPGroups.IAP, IAPLogKeys.char_pack_discount_buy, IAPLogVals.days_played + "_" + ZPlayerPrefs.GetInt("DaysOfPlaying").ToString());
            if (storeId.Contains("allchars"))
            {
                var firstPack = Container.Resolve<StickersPack>("PremiumStickerPack");
                firstPack.SetPremium();
                var secondPack = Container.Resolve<StickersPack>("PremiumStickerPack");
                secondPack.SetPremium();
                var thirdPack = Container.Resolve<StickersPack>("PremiumStickerPack");
                thirdPack.SetPremium();
                // The first two packs go through CustomAddStickerPack with a null argument, and
                // only the third goes through AddStickerPack with the "MultiRewardContent" target.
                AlbumState.CustomAddStickerPack(firstPack, null);
                AlbumState.CustomAddStickerPack(secondPack, null);
                AlbumState.AddStickerPack(thirdPack, "MultiRewardContent");
            }
        }

        protected virtual void AfterFaild()
        {
            StopLoading();
            var alert = UIController.OpenWindow("Alert").GetComponent<Alert>();
            alert.Init(Localization.Get("PURCHASE_FAILED"));
        }

        /// <summary>
        /// Handlers are removed before the windows close, so any further purchase events no longer
        /// reach this window. _loading must already be set by ByCurrentInapp.
        /// </summary>
        private void StopLoading()
        {
            PurchaseProcessor.ProductPurchased -= AfterPurchase;
            PurchaseProcessor.PurchaseFaild -= AfterFaild;
            Close();
            _loading.Close();
        }
    }
}
