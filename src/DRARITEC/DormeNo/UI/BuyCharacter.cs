/*
 * Purchase window for one character or the all-characters pack. Init must run first: it records
 * the character and entry point, shows the picture for Leo, Tig, Yara or Mila, puts localized
 * prices on the buy buttons if prices are loaded, wires the buttons to Buy and BuyAll, and logs a
 * show event. ByCurrentInapp, the override that starts the store purchase, maps the character to
 * an InAppType by name or uses the pack when BuyAll was clicked. AfterPurchase logs a buy event
 * chosen from the store id.
 */
using System;
using System.Linq;
using DRARITEC.DormeNo.Data;
using DRARITEC.Banner;
using DRARITEC.DormeNo.InAppPurchase;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace DRARITEC.DormeNo.UI
{
    public class BuyCharacter : BuyMeWindow
    {
        /// <summary>
        /// Raised by Cancel before the window closes.
        /// </summary>
        public event Action CancelBuy;

        [SerializeField]
        protected BuyProduct _buyCharacter;
        [SerializeField]
        protected BuyProduct _buyAll;

        [SerializeField] private GameObject _leo;
        [SerializeField] private GameObject _tig;
        [SerializeField] private GameObject _yara;
        [SerializeField] private GameObject _mila;

        [Dependency]
        public BannerManager BannerManager { get; set; }
        
        private CharacterType _currentCharacter;

        [Dependency]
        public InAppSettings InAppSettings
        {
            private get;
            set;
        }

        private InAppType _buyType;

        private FromInAppChar _fromInapp;
        
        /// <summary>
        /// Key for the show event; the Leo and Kino cases don't set it, so it keeps whatever value
        /// it had.
        /// </summary>
        private IAPLogKeys _charOrPackToBuyOrShow;
        private IAPLogVals _whereInitiated;

        public void Init(CharacterType characterType, FromInAppChar fromInapp)
        {
            _fromInapp = fromInapp;
            _currentCharacter = characterType;
            // Reset so a reopened window buys the single character unless BuyAll sets the flag.
            isAllClick = false;

            switch (characterType)
            {
                case CharacterType.Martik:
                    _charOrPackToBuyOrShow = IAPLogKeys.char_martik_show;
                    break;
                case CharacterType.Kino: break;
                case CharacterType.Willy:
                    _charOrPackToBuyOrShow = IAPLogKeys.char_willy_show;
                    break;
                case CharacterType.Leo:
                    _leo.SetActive(true);
                    break;
                case CharacterType.Tig:
                    _tig.SetActive(true);
                    _charOrPackToBuyOrShow = IAPLogKeys.char_tig_show;
                    break;
                case CharacterType.Yara:
                    _yara.SetActive(true);
                    _charOrPackToBuyOrShow = IAPLogKeys.char_yara_show;


                    break;
                case CharacterType.Mila:
                    _mila.SetActive(true);
                    _charOrPackToBuyOrShow = IAPLogKeys.char_mila_show;
                    break;
            }

            if (InAppPurchases.IsPricesLoaded)
            {
                // The pack price is applied only when the character's own price is found; a
                // missing character price leaves both buttons without a price.
                var priceInfo = InAppPurchases.GetPriceInfoByCharacter(characterType);
                if (priceInfo != null)
                {
                    _buyCharacter.Init(priceInfo.LocalizedPrice);

                    var priceInfoAll = InAppPurchases.GetPriceInfoByType(InAppType.All);
                    // _buyAll may be absent; then only the single-character button is priced and
                    // wired.
                    if (_buyAll != null)
                    {
                        _buyAll.Init(priceInfoAll.LocalizedPrice);
                    }
                }
                else
                {
                    Debug.LogWarning("Price not loaded");
                }
            }
            else
            {
                Debug.LogWarning("Price not loaded");
            }

            _buyCharacter.BuyClick += Buy;
            if (_buyAll != null)
            {
                _buyAll.BuyClick += BuyAll;
            }

            _whereInitiated = IAPLoggingHelper.ConvertFromInappChar(_fromInapp);
            IAPLoggingHelper.LogIAPEvent(IAPGroups.IAP, _charOrPackToBuyOrShow, _whereInitiated);
        }
        
		private void BuyAll()
		{
			isAllClick = true;
			Buy();
		}

		protected override void ByCurrentInapp()
		{
			if (!isAllClick)
			{
				// Maps by name, e.g. CharacterType.Tig becomes InAppType.Tig; Enum.Parse throws if
				// InAppType has no member of that name.
				_buyType = (InAppType) Enum.Parse(typeof(InAppType), _currentCharacter.ToString());
			}
			else
			{
				_buyType = InAppType.All;
			}

			InAppPurchases.StartBuyingInApp(_buyType);
		}

        protected override void AfterPurchase(string storeId)
        {
            base.AfterPurchase(storeId);
            // The log key comes from the store id returned by the purchase, not from _buyType.
            IAPLogKeys logKey = GetBuyIAPKeyByStoreId(storeId);

            IAPLoggingHelper.LogIAPEvent(IAPGroups.IAP, logKey, _whereInitiated);
        }

	    /// <summary>
	    /// Adds nothing beyond the base failure handling.
	    /// </summary>
	    protected override void AfterFaild()
	    {
	        base.AfterFaild();
        }

	    /// <summary>
	    /// Notifies CancelBuy listeners, closes the window, then asks BannerManager to show a
	    /// banner if it can.
	    /// </summary>
	    public void Cancel()
		{
			if (CancelBuy != null)
			{
				CancelBuy();
			}
			Close();

            BannerManager.ShowBannerIfPossible();
        }
        private IAPLogKeys GetBuyIAPKeyByStoreId(string storeId)
        {
            // Substring checks run in order and the first match wins; the pack id is checked
            // first, and an id matching none yields error_key.
            if (storeId.Contains("dormeno.allchars"))
            {
                return IAPLogKeys.char_pack_buy;
            }

            if (storeId.Contains("dormeno.martik"))
            {
                return IAPLogKeys.char_martik_buy;
            }
            if (storeId.Contains("dormeno.willy"))
            {
                return IAPLogKeys.char_willy_buy;
            }
            if (storeId.Contains("dormeno.redyara"))
            {
                return IAPLogKeys.char_yara_buy;
            }
            if (storeId.Contains("dormeno.mila"))
            {
                return IAPLogKeys.char_mila_buy;
            }
            if (storeId.Contains("dormeno.tig"))
            {
                return IAPLogKeys.char_tig_buy;
            }
            return IAPLogKeys.error_key;
        }
    }
}
