/*
 * Popup showing a character's challenge HUD icon, with a buy action that routes to the matching
 * offer window. When a custom spawn point is in use, Init only closes the popup. Otherwise it
 * stores the character, sets the icon if CharacterConfig has one, and subscribes to interface
 * loading and product purchase, so that loading a new interface or completing any purchase closes
 * the popup.
 */
using System.Linq;
using DRARITEC.DormeNo.Data;
using DRARITEC.DormeNo.InAppPurchase;
using DRARITEC.DormeNo.SpawnPoints;
using DRARITEC.UI;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.DormeNo.UI
{
	public class BuddyPopUp : Window
	{
		[SerializeField] private Image _challengeCharacter;

		private bool _init;

		private CharacterType _characterType;

		[Dependency]
		public CharacterConfig CharacterConfig { get; set; }

		[Dependency]
		public PurchaseProcessor PurchaseProcessor { get; set; }

		public void Init(CharacterType character)
		{
			if (CustomSpawnPoint.IsUsingCustomSpawnPoint)
			{
				Close();
				return;
			}

			_init = true;
			_characterType = character;

			var info = CharacterConfig.CharactersImageInfo.FirstOrDefault(x => x.CharacterType == character);

			if (info != null)
			{
				_challengeCharacter.sprite = info.ChallengeHUDIcon;
			}

			UIController.InterfaceLoadingStarted += UiControllerOnInterfaceLoadingStarted;
			PurchaseProcessor.ProductPurchased += AfterPurchase;
		}

		private void UiControllerOnInterfaceLoadingStarted(Interface i)
		{
			// Unsubscribes first, so the handler runs once per Init.
			UIController.InterfaceLoadingStarted -= UiControllerOnInterfaceLoadingStarted;

			Close();
		}

		public void BuyCharacter()
		{
		    if (_characterType == CharacterType.Martik)
		    {
		        // Martik and Willy have their own offer windows; this popup is hidden through its
		        // CanvasGroup and closed. Other characters open BuyMeWindow and leave the popup
		        // open.
		        var group = GetComponentInChildren<CanvasGroup>();
		        group.alpha = 0;
		        var buyWindow = UIController.OpenWindow("MartikOfferWindow").GetComponent<BuyCharacter>();
                buyWindow.Init(_characterType, FromInAppChar.RelocationChar);
                Close();
		    }
            else if (_characterType == CharacterType.Willy) {
                var group = GetComponentInChildren<CanvasGroup>();
                group.alpha = 0;
                var buyWindow = UIController.OpenWindow("WillyOfferWindow").GetComponent<BuyCharacter>();
                buyWindow.Init(_characterType, FromInAppChar.RelocationChar);
                Close();
            }
		    else
		    {
                var buyWindow = UIController.OpenWindow("BuyMeWindow").GetComponent<BuyCharacter>();
                buyWindow.Init(_characterType, FromInAppChar.RelocationChar);
		    }
        }

		public override void Close()
		{
			// Dropping the purchase handler stops a later purchase from closing the popup again.
			PurchaseProcessor.ProductPurchased -= AfterPurchase;
			_init = false;
			base.Close();
		}

		private void AfterPurchase(string id)
		{
			Close();
		}
	}
}
