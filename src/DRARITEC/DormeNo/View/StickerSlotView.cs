/*
 * Acts as the drop target for one sticker on an album page. A dropped StickerView whose data Id
 * equals this slot's Id is stuck here and destroyed, while any other StickerView is sent back to
 * its panel. A stuck slot is tinted white, and a slot can pulse to highlight itself.
 */
using System;
using System.Collections;
using DG.Tweening;
using DRARITEC.Album;
using DRARITEC.Audio;
using DRARITEC.Generic.Monads;
using DRARITEC.Statistics;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Object = UnityEngine.Object;

// ReSharper disable ExplicitCallerInfoArgument

namespace DRARITEC.DormeNo.View
{
    public class StickerSlotView : MonoBehaviour, IDropHandler
    {
        [SerializeField]
        private bool _isPredinstalled;

        public event Action DonePage;
        public Image Image { get; private set; }

        public string Id;

        private bool _isHighlighted;

        private Object _loadedResource;

        private Color _initialColor;

        public bool IsSticked { get; set; }

        public void Awake()
        {
            Image = GetComponent<Image>();
            // The original tint is kept so that Highlight(false) can restore it after the pulse.
            _initialColor = Image.color;
        }


        public void Init()
        {
            if (IsSticked)
                Image.color = Color.white;
        }

        public void Highlight(bool isHighlihted)
        {
            // A repeat call with the same value is ignored, which stops a second Highlight(true)
            // from stacking another endless tween.
            if (_isHighlighted == isHighlihted) return;
            _isHighlighted = isHighlihted;

            if (isHighlihted)
            {
                // A loop count of -1 repeats forever, swinging between the current color and white
                // until Highlight(false) kills it.
                Image.DOColor(Color.white, 0.5f)
                    .SetLoops(-1, LoopType.Yoyo);
            }
            else
            {
                Image.DOKill();
                Image.color = _initialColor;
            }
        }

        public void OnDestroy()
        {
            Resources.UnloadAsset(_loadedResource);
        }

        public void OnDrop(PointerEventData eventData)
        {
            var sticker = eventData.pointerDrag;
            // Drops with nothing dragged are ignored, and so are dragged objects without a
            // StickerView.
            if (sticker == null)
                return;

            var stickerView = sticker.GetComponent<StickerView>();
            if (stickerView != null)
            {
                if (stickerView.StickerDataModel.Data.Id == Id)
                {
                    StatsCollector.SaveStickPasted();
                    Sound.CardPasted.Play();
                    stickerView.Stick(transform);

                    // The slot turns white and flags itself before notifying the page, so the
                    // page's all-stuck check already counts this slot as done.
                    Destroy(stickerView.gameObject);
                    Image.color = Color.white;
                    IsSticked = true;
                    if(DonePage!=null) DonePage();
                }
                else
                {
                    stickerView.ReturnToThePanel();
                }
            }
        }

        IEnumerator FinishStickCoroutine(Texture texture)
        {
            yield return new WaitForSeconds(1);
            Image.enabled = true;
            Image.material.mainTexture = texture;
            Image.color = Color.white;
        }
    }
}
