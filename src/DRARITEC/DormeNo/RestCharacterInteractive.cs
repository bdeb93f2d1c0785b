/*
 * Maps a clicked rest-area object to a character type, then either asks for confirmation to switch
 * to that character if it is purchased, or opens an offer window to buy it. The chosen type stays
 * in a field between the click and the later confirm or purchase calls.
 */
using System;
using DRARITEC.DormeNo.InAppPurchase;
using DRARITEC.DormeNo.UI;
using DRARITEC.Model;
using DRARITEC.UI;
using UnityDI;

namespace DRARITEC.DormeNo
{
    public class RestCharacterInteractive: UserInputClickInteractiveObject
    {
        [Dependency]
        public BaseUiController UIController { get; set; }
        [Dependency]
        public IInAppPurchases InAppPurchases { get; set; }
        [Dependency]
        public GameModel GameModel { get; set; }

        /// <summary>
        /// Kept from ChooseCharacter so that ConfimChoose can detach itself from the OnConfim event
        /// of the same window.
        /// </summary>
        private ConfimWindow _confimWin;
        private CharacterType _character;
        
        public override void ClickInteractiveObject()
        {
            // IsDefined with a string matches enum names exactly, so an id that is not a
            // CharacterType name ends the click before Enum.Parse could throw.
            if(!Enum.IsDefined(typeof(CharacterType), InteractiveObjectId.ToString()))
                return;
            
            _character = (CharacterType)Enum.Parse(typeof(CharacterType), InteractiveObjectId.ToString());
            
            ChooseCharacter();
        }
        
        public void ChooseCharacter()
        {
            // Clicking the character that is already active does nothing.
            if(_character == GameModel.ActiveCharacter.CharacterType)
                return;

            var purchased = InAppPurchases.IsPurchasedCharacter(_character);
            if(purchased)
            {
                _confimWin = UIController.OpenWindow("ConfimCharacterWindow").GetComponent<ConfimWindow>();
                _confimWin.OnConfim += ConfimChoose;
                _confimWin.SetLogoByCharacterType(_character);
                return;
            }
            
            BuyCharacter();
        }
        
        public void ConfimChoose()
        {
            // The changing notification is raised with the new type before ChangeCharacter is
            // called.
            GameModel.OnCharacterChanging(_character);
            GameModel.ChangeCharacter(_character);
            _confimWin.OnConfim -= ConfimChoose;
        }
        
        public void BuyCharacter()
        {
            // Kino and Kuba are sold through the album offer, which is logged with the on-location
            // source. Martik and Willy have their own offer windows, and any other type uses the
            // generic buy window. Each of these windows is initialised with the type and the
            // on-location origin.
            if (_character == CharacterType.Kino || _character == CharacterType.Kuba)
            {
                IAPLoggingHelper.AlbumWhereOpened = IAPLogVals.on_location;
                IAPLoggingHelper.LogIAPEvent(IAPGroups.IAP, IAPLogKeys.album_show, IAPLoggingHelper.AlbumWhereOpened);
                UIController.OpenWindow("AlbumOfferWindow");
            }
            else if(_character == CharacterType.Martik)
            {
                var martikWin = UIController.OpenWindow("MartikOfferWindow").GetComponent<BuyCharacter>();
                martikWin.Init(_character, FromInAppChar.OnLocationChar);
            }
            else if (_character == CharacterType.Willy)
            {
                var willyWin = UIController.OpenWindow("WillyOfferWindow").GetComponent<BuyCharacter>();
                willyWin.Init(_character, FromInAppChar.OnLocationChar);
            }
            else
            {
                var buyWindow = UIController.OpenWindow("BuyMeWindow").GetComponent<BuyCharacter>();
                buyWindow.Init(_character, FromInAppChar.OnLocationChar);
            }
        }
    }
}
