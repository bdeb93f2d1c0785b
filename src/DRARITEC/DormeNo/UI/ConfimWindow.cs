/*
 * Shows a confirmation popup with one character's logo and reports whether the user confirmed or
 * cancelled. SetLogoByCharacterType switches on the logo object for the given CharacterType.
 * Confim and Cancel raise their event and then start the base Window close sequence. OnDesctory
 * switches logo objects back off.
 */
using System;
using UnityEngine;

namespace DRARITEC.DormeNo.UI
{
    public class ConfimWindow : DRARITEC.UI.Window
    {
        [SerializeField]
        private GameObject _leo;
        
        [SerializeField]
        private GameObject _tig;

        [SerializeField]
        private GameObject _yara;

        [SerializeField]
        private GameObject _mila;
        
        [SerializeField]
        private GameObject _kuba;
        
        [SerializeField]
        private GameObject _martik;
        
        [SerializeField]
        private GameObject _kino;
        
        [SerializeField]
        private GameObject _willy;

        public event Action OnConfim;
        public event Action OnCancel;

        /// <summary>
        /// Only activates the matching logo and never hides the others, so a logo shown earlier
        /// stays visible until OnDesctory runs. A CharacterType with no case here leaves every logo
        /// unchanged.
        /// </summary>
        public void SetLogoByCharacterType(CharacterType characterType)
        {
            switch (characterType)
            {
                case CharacterType.Leo:
                    _leo.SetActive(true);
                    break;
                case CharacterType.Tig:
                    _tig.SetActive(true);
                    break;
                case CharacterType.Yara:
                    _yara.SetActive(true);
                    break;
                case CharacterType.Mila:
                    _mila.SetActive(true);
                    break;
                case CharacterType.Kuba:
                    _kuba.SetActive(true);
                    break;
                case CharacterType.Martik:
                    _martik.SetActive(true);
                    break;
                case CharacterType.Kino:
                    _kino.SetActive(true);
                    break;
                case CharacterType.Willy:
                    _willy.SetActive(true);
                    break;
            }
        }

        /// <summary>
        /// Subscribers run before Close starts its slide-out, so they see the window still open.
        /// The null check skips the call when nobody has subscribed.
        /// </summary>
        public void Confim()
        {
            if (OnConfim != null)
            {
                OnConfim();
            }
            this.Close();
        }

        public void Cancel()
        {
            if (OnCancel != null)
            {
                OnCancel();
            }
            this.Close();
        }

        /// <summary>
        /// Deactivates the Leo, Tig, Yara, Mila and Martik logo objects.
        /// </summary>
        public void OnDesctory()
        {
           
            _leo.SetActive(false);
            _tig.SetActive(false);
            _yara.SetActive(false);
            _mila.SetActive(false);
            _martik.SetActive(false);
        }
    }
}
