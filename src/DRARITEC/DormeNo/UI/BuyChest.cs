/*
 * Chest purchase window. On Start it shows the chest price, wires the button to Buy, subscribes to
 * purchase completion and logs a show event tagged by whether the object's name contains
 * ChestsOfferWindowInfo. Buying checks the internet connection first and opens an Alert instead
 * when there is none.
 */
using System.Linq;
using DRARITEC.DormeNo.InAppPurchase;
using UnityDI.SceneObjectBinding;
using UnityEngine;

namespace DRARITEC.DormeNo.UI
{
	public class BuyChest : BuyMeWindow
	{
		[SerializeField]
		protected BuyProduct _buyProduct;

	    private IAPLogVals _offerType;
		public override void Start()
		{
			base.Start();
            var priceInfo = InAppPurchases.GetPriceInfoByType(InAppType.Chest);   
            PurchaseProcessor.ProductPurchased += OnEndPurchase;  			
			_buyProduct.Init(priceInfo.LocalizedPrice);
			_buyProduct.BuyClick += Buy;

			_offerType = gameObject.name.Contains("ChestsOfferWindowInfo") ? IAPLogVals.LogVals_chests_noTrigger : IAPLogVals.LogVals_chests_trigger;
            IAPLoggingHelper.LogIAPEvent(IAPGroups.IAP, IAPLogKeys.prem_chests_show, _offerType);
		}


        private void OnEndPurchase(string storeId)
        {
            // Purchases whose store id lacks "chest" are ignored; the handler unsubscribes after
            // the first chest purchase, so the buy is logged once per Start.
            if (! storeId.Contains("chest"))
            {
                return;
            }

            PurchaseProcessor.ProductPurchased -= OnEndPurchase;
            
            IAPLoggingHelper.LogIAPEvent(IAPGroups.IAP, IAPLogKeys.prem_chests_buy, _offerType);
        }

	    protected override void ByCurrentInapp()
		{
			if (!PurchaseProcessor.HasInternetConnection)
			{
				var alert = UIController.OpenWindow("Alert").GetComponent<Alert>();
				alert.Init(UnityUi.Localization.Localization.Get("MESSAGE_NO_INTERNET"));
				return;
			}

			InAppPurchases.StartBuyingInApp(InAppType.Chest);
		}
	}
}
