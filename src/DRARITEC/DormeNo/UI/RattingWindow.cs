/*
 * Implements a two-button rating prompt window that pauses the game and blocks the active
 * character while open. Close undoes both. The buttons only raise OnOkClick and OnCancelClick with
 * the window itself, so subscribers decide what to do and whether to close.
 */
using DRARITEC.UI;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace DRARITEC.DormeNo.UI
{
    public class RattingWindow : Window
    {
        #region Fields

        [SerializeField]
        private Button _okButton;
        [SerializeField]
        private Button _neverButton;
        [SerializeField]
        private Text _messageText;
        private GameplayInterface _gameplayInterface;

        #endregion
        #region Methods

        public event Action<Window> OnOkClick;
        public event Action<Window> OnCancelClick;

        public override void Awake()
        {
            base.Awake();
            _okButton.onClick.AddListener(OnClickOkButton);
            _neverButton.onClick.AddListener(OnClickCancelButton);
            // Pause here pairs with Play in Close, so the window must be closed through Close for
            // play to resume.
            GameModel.Pause();
            BlockActiveCharacterMovements();
        }

        private void Start()
        {
            // Moving to the last sibling draws the window above its siblings under the same
            // parent.
            transform.SetAsLastSibling();
        }

        public void SetMesssageText(string text)
        {
            _messageText.text = text;
        }

        private void OnClickOkButton()
        {
            if (OnOkClick != null) OnOkClick(this);
        }

        private void OnClickCancelButton()
        {
            if (OnCancelClick != null) OnCancelClick(this);
        }


        public override void Close()
        {
            UnblockActiveCharacterMovements();
            GameModel.Play();
            base.Close();
        }

        #endregion
    }
}
