/*
 * Drives one memory card through hidden, revealed and removed states, each switching which of the
 * back, face and character objects show and setting the animator flags "open", "true" and "false".
 * SetCard gives the card its id, picture and MemoryController and must come first. A click reveals
 * the card only after the controller agrees, then reports it through CardRevealed. SetNonActive
 * and Unreveal both clear the click lock.
 */
using DRARITEC.Animation;
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.DormeNo.Minigames
{
    public class MemoryCard : BaseAnimationController
    {
        [SerializeField]
        GameObject cardBack;

        [SerializeField]
        Image character;

        [SerializeField]
        GameObject card;

        MemoryController _controller;

        private bool _clicked = false;

        public int Id
        {
            get { return _id; }
        }

        private int _id;

        public bool IsActive { get; private set; }

        public bool IsSpecialCard { get; set; }

        public void SetCard(int id, Sprite image, MemoryController controller)
        {
            IsActive = true;

            _controller = controller;

            _id = id;
            character.sprite = image;
            _clicked = false;
        }

        /// <summary>
        /// Unity calls this on a click over the card's collider. The click lock, a visible back and
        /// CanReveal are checked before CanDo is asked, so a revealed or removed card ignores
        /// clicks.
        /// </summary>
        public void OnMouseDown()
        {
            if (!_clicked && cardBack.activeSelf && _controller.CanReveal)
                if (_controller.CanDo(this))
                {
                    _clicked = true;

                    AnimateRevealCard();

                    _controller.CardRevealed(this);
                }
        }


        public void AnimateRevealCard()
        {
            Handler["open"] = true;
            Handler["true"] = false;
            Handler["false"] = false;
            cardBack.SetActive(false);
            card.SetActive(true);
            character.gameObject.SetActive(true);
        }

        public void SetNonActive()
        {
            Handler["true"] = true;
            Handler["open"] = false;
            IsActive = false;
            card.SetActive(false);
            character.gameObject.SetActive(false);
            cardBack.SetActive(false);
            _clicked = false;
        }

        public void Unreveal()
        {
            Handler["false"] = true;
            Handler["open"] = false;
            cardBack.SetActive(true);
            card.SetActive(false);
            character.gameObject.SetActive(false);
            _clicked = false;
        }
    }
}
