/*
 * Shows a character's challenge comic and, for characters not yet purchased, plays that
 * character's call-in sound. Init closes at once while a custom spawn point is in use or the
 * minigame result screen is open; otherwise it fills the images and text from the first ComicsList
 * entry for the character. Opening blocks active character movement and closing unblocks it, so
 * every Close path, the early ones in Init included, restores movement.
 */
namespace DRARITEC.DormeNo.UI
{
    using System;
    using System.Linq;
    using DRARITEC.DormeNo.InAppPurchase;
    using DRARITEC.DormeNo.Minigames;
    using DRARITEC.DormeNo.SpawnPoints;
    using DRARITEC.UI;
    using DarkTonic.MasterAudio;
    using UnityDI;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityUi.Localization;

    public class ChallengeWindow : Window
    {
        [SerializeField]
        private Image _character;
        [SerializeField]
        private Image _back;
        [SerializeField]
        private Text _text;

        private string _soundName;
        public event Action OnConfim;
        public event Action OnCancel;

        [Dependency]
        public IInAppPurchases InAppPurchases { get; set; }
        [Dependency]
        public BaseMinigameConfig BaseMinigameConfig { get; set; }

        public void Init(CharacterType characterType)
        {
            if (CustomSpawnPoint.IsUsingCustomSpawnPoint)
            {
                Close();
                return;
            }

            if (UIController.GetOpenedWindowByName("MinigameResultScreen"))
            {
                Close();
                return;            
            }

            // If no comic matches the character, the images and text keep their previous content.
            var comics = BaseMinigameConfig.ComicsList.FirstOrDefault(x => x.CharacterType == characterType);
            if (comics != null)
            {
                _character.sprite = comics.ComicsCharacterImg;
                if (_back)
                {
                    _back.sprite = comics.ComicsBackImg;
                }
                _text.text = comics.ComicsHelpText;
            }

            // Purchased characters stop here, so the NPC briefing is not hidden and no call-in
            // sound plays.
            if (InAppPurchases.IsPurchasedCharacter(characterType))
                return;

            var gameInterface = UIController.OpenedInterface as GameplayInterface;
            if (gameInterface != null)
                gameInterface.NpcWindow.HideBriefing();

            // The localization key is built from the uppercased enum name, so a type named Fox
            // gives key SND_FOXCALLIN; the localized value is the MasterAudio sound name, kept so
            // StopPurchaseSound can stop it.
            _soundName = Localization.Get($"SND_{characterType.ToString().ToUpper()}CALLIN");

            Debug.Log("Sound play = " + _soundName);

            DarkTonic.MasterAudio.MasterAudio.PlaySound(
                _soundName);
        }

        public void Confim()
        {
            if (OnConfim != null)
            {
                OnConfim();
            }
            Close();
        }

        public void Cancel()
        {
            if (OnCancel != null)
            {
                OnCancel();
            }
            Close();
        }
        
        /// <summary>
        /// Does nothing until Init has started a sound.
        /// </summary>
        public void StopPurchaseSound()
        {
            if (!string.IsNullOrEmpty(_soundName))
                MasterAudio.StopAllOfSound(_soundName);
        }

        public override void Open()
        {
            base.Open();
            BlockActiveCharacterMovements();
        }

        public override void Close()
        {
            base.Close();
            UnblockActiveCharacterMovements();
        }
    }
}
