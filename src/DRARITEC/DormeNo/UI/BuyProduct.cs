/*
 * Price row with a buy button: Init shows the row and its button and sets the price text, and
 * BuyMe forwards a click to BuyClick listeners.
 */
namespace DRARITEC.DormeNo.UI
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    public class BuyProduct : MonoBehaviour
    {
        [SerializeField]
        private Text _price;
        [SerializeField]
        private GameObject _buyButton;

        public event Action BuyClick;

        public void Init(string price)
        {
            gameObject.SetActive(true);
            _buyButton.SetActive(true);
            _price.text = price;
        }

        public void BuyMe()
        {
            if (BuyClick != null)
                BuyClick();
        }
    }
}
