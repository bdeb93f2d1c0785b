/*
 * Full-screen banner window. Init wraps the texture in a sprite covering the whole texture,
 * reparents the window under the UI controller, stretches its rect to fill that parent, scales the
 * banner image from the texture and screen aspect ratios and sets the appearing offset. TapOffer
 * raises TakeOffer when it has listeners.
 */
using System;
using DRARITEC.Market;
using DRARITEC.UI;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.DormeNo.UI
{
    public class MultOfferWindow : Window
    {
        [SerializeField]
        private Image _bannerImage;

        public event Action TakeOffer;

        public void Init(Texture2D texture)
        {
            // The sprite's pivot is its bottom-left corner, (0, 0).
            _bannerImage.overrideSprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0, 0));
            transform.SetParent(UIController.transform);
            ResetBanner();
            float ratioTexture = (float) texture.width/texture.height;
            float ratioScreen = (float) Screen.width/Screen.height;
            float scale;
            // For example, a 1:1 texture on a 1920x1080 screen (ratio 1.78) takes this branch with
            // scale 1.78. A 1000x500 texture (ratio 2) takes the other branch: 1080 * 2 / 1920 =
            // 1.125.
            if (ratioTexture < ratioScreen)
            {
                scale = ratioScreen/ratioTexture;
            }
            else
            {
                scale = Screen.height*ratioTexture/Screen.width;
            }
            _bannerImage.GetComponent<RectTransform>().localScale = new Vector3(scale, scale, 1);
            SetAppearingPartPosition(new Vector3(0, 700, 0));
        }

        private void ResetBanner()
        {
            // Anchors 0..1 with zero offsets make the window's rect match its new parent's rect
            // exactly.
            transform.localPosition = Vector3.zero;
            transform.localScale = Vector3.one;
            var rect = GetComponent<RectTransform>();
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.offsetMin = Vector2.zero;
            rect.offsetMax = Vector2.zero;
        }

        public void TapOffer()
        {
            if (TakeOffer != null)
                TakeOffer();
        }
    }
}
