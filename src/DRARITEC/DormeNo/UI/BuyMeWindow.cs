/*
 * Runs a store purchase from a window. Buy raises ConfirmBuy and then either shows a no-internet
 * alert or calls BuyStep2, which calls the ByCurrentInapp hook, opens a loading circle, starts a
 * 60-second timer and subscribes to the PurchaseProcessor success and failure events. Success,
 * failure and the timer each end in StopLoading, which unsubscribes both handlers and closes this
 * window and the loading circle. On success the store id decides which premium sticker packs
 * AlbumState receives.
 */
namespace DRARITEC.DormeNo.UI
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using UniRx;
	using UnityDI;
	using UnityEngine;
	using UnityUi.Localization;
	using DRARITEC.UI;
    using DRARITEC.Album;
    using DRARITEC.Generic.Extensions;
    using DRARITEC.DormeNo.InAppPurchase;
    using Facebook.Unity;

    public class BuyMeWindow : Window
	{
		/// <summary>
		/// Set in BuyStep2 and closed by StopLoading, which therefore needs BuyStep2 to have run.
		/// </summary>
		private LoadingWindow _loading;
        private bool _isAgeConfirmed;
        private int _ageFaildCounter;
        protected bool isAllClick;

        [Dependency]
		public IInAppPurchases InAppPurchases { get; set; }

        [Dependency]
        public PurchaseProcessor PurchaseProcessor { get; set; }

        [Dependency]
        public AlbumState AlbumState { get; set; }

        [Dependency]
        public Container Container { get; set; }

		/// <summary>
		/// Empty hook that subclasses can override; it runs first in BuyStep2, before the loading
		/// circle opens.
		/// </summary>
		protected virtual void ByCurrentInapp()
		{

		}

		/// <summary>
		/// Raised before the connection check, so listeners hear it even when only the no-internet
		/// alert follows.
		/// </summary>
		public event Action ConfirmBuy;

        public override void Start()
        {
            base.Start();

            _isAgeConfirmed = false;
            _ageFaildCounter = 0;
        }
        
		/// <summary>
		/// Handler for PurchaseProcessor.ProductPurchased. The checks run in order, so an id
		/// containing "chest" grants nothing even if it also contains "allchars"; ids containing
		/// "martik" or "willy" also grant nothing.
		/// </summary>
		protected virtual void AfterPurchase(string storeId)
		{
			StopLoading();

			if (storeId.Contains("chest"))
			{
				return;
			}

			if (storeId.Contains("martik") || storeId.Contains("willy"))
			{
				return;
			}

			// An id containing "allchars" adds three premium packs, the first two through
			// CustomAddStickerPack with null and the third through AddStickerPack with
			// "MultiRewardContent"; any other id adds one pack through AddStickerPack with null.
			if (storeId.Contains("allchars"))
			{
				var stickersPackAllChars1 = Container.Resolve<StickersPack>("PremiumStickerPack");
				stickersPackAllChars1.SetPremium();

				var stickersPackAllChars2 = Container.Resolve<StickersPack>("PremiumStickerPack");
				stickersPackAllChars2.SetPremium();

				var stickersPackAllChars3 = Container.Resolve<StickersPack>("PremiumStickerPack");
				stickersPackAllChars3.SetPremium();

				AlbumState.CustomAddStickerPack(stickersPackAllChars1, null);
				AlbumState.CustomAddStickerPack(stickersPackAllChars2, null);
				AlbumState.AddStickerPack(stickersPackAllChars3, "MultiRewardContent");
			}
			else
			{
				var stickersPack = Container.Resolve<StickersPack>("PremiumStickerPack");
				stickersPack.SetPremium();

				AlbumState.AddStickerPack(stickersPack, null);
			}
		}
		
		private void LogFacebookEvent(string storeId)
		{
			if (InAppPurchases.ProductPrices != null && !InAppPurchases.ProductPrices.IsEmpty())
			{
				var product = InAppPurchases.ProductPrices.FirstOrDefault(x => x.StoreId == storeId);
				if (product != null)
				{
					Dictionary<string, object> dictionary = new Dictionary<string, object>();
					dictionary.Add("id", storeId);
					FB.LogPurchase(product.Price, product.Currency, dictionary);
					Debug.Log("[FacebookSDK]: Log purchase for id: " + storeId);
				}
				else
				{
					Debug.LogError("[FacebookSDK]: Can't find product with id: " + storeId);
				}
			}
			else
			{
				Debug.LogError("[FacebookSDK]: ProductPrices error");
			}
		}
		
		protected virtual void AfterFaild()
		{
			StopLoading();
			
            var alertGo = UIController.OpenWindow("Alert");
            var alert = alertGo.GetComponent<Alert>();
            alert.Init(Localization.Get("PURCHASE_FAILED"));
        }

        public void Buy()
        {
            if (ConfirmBuy != null)
                ConfirmBuy();

            if (!PurchaseProcessor.HasInternetConnection)
            {
                var alertGo = UIController.OpenWindow("Alert");
                var alert = alertGo.GetComponent<Alert>();
                alert.Init(Localization.Get("MESSAGE_NO_INTERNET"));
            }
            else
            {
                BuyStep2();
            }
        }

        private void IsAgeConfirmed()
        {
            _isAgeConfirmed = true;
        }

        private void ParentControlWndClosed(Window wnd)
        {
            if (_isAgeConfirmed)
            {
                _isAgeConfirmed = false;

                BuyStep2();
            }
            else
            {
                isAllClick = false;
            }
        }

        private void AgeFailed()
        {
            _ageFaildCounter++;
            if (_ageFaildCounter >= 3)
            {
                var alertGo = UIController.OpenWindow("Alert");
                var alert = alertGo.GetComponent<Alert>();
                alert.Init(Localization.Get("PARENTSCONTROL_FAIL"));
            }
        }

		public void BuyStep2()
		{
			ByCurrentInapp();
			var loadingGo = UIController.OpenWindow("LoadingCircle");
			_loading = loadingGo.GetComponent<LoadingWindow>();

		    // After 60 seconds EmergencyShutdown runs; the subscription is disposed when this
		    // GameObject is destroyed.
		    Observable.Timer(TimeSpan.FromSeconds(60))
		        .Subscribe(_ => { EmergencyShutdown(); })
		        .AddTo(gameObject);
		    
			// Subscribed after the loading circle exists, because each handler ends in
			// StopLoading, which closes _loading.
			PurchaseProcessor.ProductPurchased += AfterPurchase;
			PurchaseProcessor.PurchaseFaild += AfterFaild;
		}
		
		private void EmergencyShutdown()
		{
			StopLoading();
			
            var alertGo = UIController.OpenWindow("Alert");
            var alert = alertGo.GetComponent<Alert>();
            alert.Init(Localization.Get("PURCHASE_FAILED"));
		}
		
		/// <summary>
		/// Removes both handlers before closing, so later processor events no longer reach this
		/// window.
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
