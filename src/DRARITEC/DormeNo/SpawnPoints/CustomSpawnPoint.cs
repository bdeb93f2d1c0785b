/*
 * Lets the player jump to a fixed location portal once the required character is owned, and offers
 * a purchase window otherwise. Start hides the point until a "TreeIsFallen" preference exists, and
 * also hides it once the destination is recorded as visited. Click pauses the active character and
 * then either relocates at once or opens the offer window and waits for its purchase and cancel
 * events. A successful purchase leads to the same relocation, which sets the static
 * IsUsingCustomSpawnPoint flag. Relocation then either loads the base location through
 * RelocationController or, when that scene is already active, moves the character to the scene's
 * CustomSpawnPointPortal.
 */
using DRARITEC.DormeNo.UI;
using DRARITEC.Model;
using DRARITEC.UI;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DRARITEC.Logger;
using DRARITEC.DormeNo;
using DRARITEC.DormeNo.Advertisement.CrossPromotion;
using DRARITEC.DormeNo.InAppPurchase;
using DRARITEC.DormeNo.View;

namespace DRARITEC.DormeNo.SpawnPoints
{
	public class CustomSpawnPoint : SceneObject
    {
       [SerializeField] private Locations _baseLocation;
       [SerializeField][Header("To location")] private Locations _toLocation = Locations.LOC_Winter;
	   [SerializeField][Header("Offer window")] private string _offerWindowName = "MartikOfferWindow";
	   [SerializeField][Header("Character type")] private CharacterType _characterType = CharacterType.Martik;
	   [SerializeField] private Portals _portal = Portals.P5;
	   
		/// <summary>
		/// Static, so every spawn point shares it and it keeps its value across scene loads.
		/// </summary>
		public static bool IsUsingCustomSpawnPoint { get; set; }

		[Dependency]
		public RelocationController RelocationController { get; set; }

		[Dependency]
		public LocationView LocationView { get; set; }

		[Dependency]
		public BaseUiController UiController { get; set; }
		
		private UIController _uiController
		{
			get
			{
				return UiController as UIController;
			}
		}

		[Dependency]
		public GameModel GameModel { get; set; }

		[Dependency]
		public IInAppPurchases InAppPurchases { get; set; }

		private BuyCharacter _wnd;

		private void Start()
        {
	        // The visited key is the destination enum name plus "_Visited", for example
	        // "LOC_Winter_Visited" with the default _toLocation.
	        if (!PlayerPrefs.HasKey("TreeIsFallen") || PlayerPrefs.HasKey(_toLocation + "_Visited"))
	        {
		        gameObject.SetActive(false);
	        }
        }

        public void Click()
        {
			LocationView.ActiveCharacterView.PlayerAgent.PauseFromUI(true);

			if (InAppPurchases.IsPurchasedCharacter(_characterType))
	        {
	            GoToLocationEnterPoint();
	        }
	        else
	        {
		        // The window named by _offerWindowName must carry a BuyCharacter component. _wnd
		        // holds the most recently opened window.
		        _wnd = UiController.OpenWindow(_offerWindowName).GetComponent<BuyCharacter>();
		        _wnd.Init(_characterType, FromInAppChar.GuestCharacter);
		        _wnd.PurchaseProcessor.PurchaseFaild += OnPurchaseFailed;
		        _wnd.CancelBuy += OnPurchaseFailed;
		        _wnd.PurchaseProcessor.ProductPurchased += PurchaseProcessorOnProductPurchased;
	        }
        }

        /// <summary>
        /// Detaches all three handlers added in Click, and serves both a failed purchase and a
        /// cancelled one.
        /// </summary>
        private void OnPurchaseFailed()
        {
	        _wnd.PurchaseProcessor.PurchaseFaild -= OnPurchaseFailed;
	        _wnd.CancelBuy -= OnPurchaseFailed;
	        _wnd.PurchaseProcessor.ProductPurchased -= PurchaseProcessorOnProductPurchased;
        }

        /// <summary>
        /// Removes its own handler first, so this purchase triggers relocation once.
        /// </summary>
        private void PurchaseProcessorOnProductPurchased(string s)
        {
	        _wnd.PurchaseProcessor.ProductPurchased -= PurchaseProcessorOnProductPurchased;
	        GoToLocationEnterPoint();
        }

        private void GoToLocationEnterPoint()
        {
	        ZPlayerPrefs.SetInt("SnowRatingWindow", 0);
	        IsUsingCustomSpawnPoint = true;
	        
	        // The active scene name is compared with the enum name of _baseLocation, so the scene
	        // must be named exactly like that enum value.
	        if (SceneManager.GetActiveScene().name != _baseLocation.ToString())
	        {
		        GameModel.GameState.LastOpenedLocation = (Locations) System.Enum.Parse( typeof(Locations), _baseLocation.ToString());
		        RelocationController.GoToLocation(_baseLocation, _portal, _characterType);
	        } 
	        else
	        {
		        // The character is moved in the model first, and the view is then set from the
		        // model's position so the two agree.
		        var spawnPortal = FindObjectOfType<CustomSpawnPointPortal>();
		        GameModel.ActiveCharacter.ChangePosition(spawnPortal.transform.transform.position);
		        LocationView.ActiveCharacterView.transform.position = GameModel.ActiveCharacter.Position;
	        }
        }

        private void RelocationControllerOnLocationChanged()
        {
	        _uiController.LocationLoadingFinished -= RelocationControllerOnLocationChanged;
	        

	        var spawnPortal = FindObjectOfType<CustomSpawnPointPortal>();
	        GameModel.ActiveCharacter.ChangePosition(spawnPortal.transform.transform.position);
        }
    } 



}
