using System;
using UnityEngine;
using UnityEngine.UI;

namespace QuaroLor
{
    /// <summary>
    /// The banner prefab's view: shows the downloaded picture, reports taps on it and on the close
    /// button, and goes away when hidden.
    /// </summary>
    public class BannerView : MonoBehaviour, IBannerView
    {
        [SerializeField] private Image _picture;
        [SerializeField] private Button _closeButton;

        public event Action BannerClicked;
        public event Action CloseClicked;

        public void Awake()
        {
            _picture.enabled = false;
            _picture.GetComponent<Button>().onClick.AddListener(() => DispatchEvent(BannerClicked));
            _closeButton.onClick.AddListener(() => DispatchEvent(CloseClicked));
        }

        public void Show(Texture2D texture)
        {
            _picture.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            _picture.enabled = true;
        }

        public void Hide()
        {
            Destroy(gameObject);
        }

        private void DispatchEvent(Action evt)
        {
            if (evt != null)
            {
                evt();
            }
        }
    }
}
