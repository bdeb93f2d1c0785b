/*
 * Tracks the sticker slots of one album page. On Start, each slot is marked stuck if album data
 * holds a stuck sticker with the same Id. Each new stick reported by a slot runs a completion
 * check and then raises OnStickerDone. ShowPage toggles the page image and its descendants, which
 * are cached on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using DRARITEC.Album;
using DRARITEC.Audio;
using DRARITEC.Generic.Monads;
using DRARITEC.Statistics;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

namespace DRARITEC.DormeNo.View
{
    public class PageView : SceneObject
    {
        [Dependency]
        public AlbumState AlbumState { get; set; }

        public int PageIndex { get; set; }

        private List<StickerSlotView> _sltos;
        
        public event Action<PageView> OnStickerDone;

        private Transform[] _childs;
        private Image _image;

        public bool IsContainsSlot(string slotId)
        {
            return _sltos.Any(s => s.Id == slotId);
        }

        public void HighlightSlot(string slotId)
        {
            var sltot = _sltos.SingleOrDefault(s => s.Id == slotId);
            sltot.Highlight(true);
        }

        public override void Awake()
        {
            base.Awake();
            _sltos = GetComponentsInChildren<StickerSlotView>().ToList();
            // Every slot's DonePage feeds DonePage below, so each stick on this page passes
            // through the completion check.
            _sltos.ForEach(s => s.DonePage += DonePage);
        }

        private void InitializePage()
        {
            var childs = transform.GetComponentsInChildren<Transform>();
            // GetComponentsInChildren also returns the page's own transform. It is filtered out so
            // that ShowPage does not deactivate the page itself.
            _childs = childs.Where(chil => chil != transform).ToArray();
            _image = GetComponent<Image>();
        }

        public void ShowPage(bool show)
        {
            // The image and child list are gathered on the first ShowPage call and reused after
            // that.
            if (_image == null)
            {
                InitializePage();
            }
            _image.enabled = show;
            _childs.ForEach(child =>
            {
                child.gameObject.SetActive(show);
            }
            );
        }

        private void DonePage()
        {
            // The log entry and sound happen only when every slot is stuck, whereas OnStickerDone
            // is raised after each stick either way.
            if (_sltos.All(s=>s.IsSticked))
            {
                StatsCollector.LogEvent(string.Format("Album_page_{0}_finished", name));
                Sound.PageComplete.Play();
            }

            if (OnStickerDone != null) OnStickerDone(this);
        }

        public void Show()
        {

        }

        public void Start()
        {

            var state = AlbumState;
            foreach (var stickerSlotView in _sltos)
            {
                var stickedStickers = state.Data.AllStickers.Where(s => s.StickerState == StickerStates.Sticked);
                // SingleOrDefault expects at most one stuck sticker per slot Id. No match leaves
                // the slot unstuck.
                var currSticker = stickedStickers.SingleOrDefault(st => st.Data.Id == stickerSlotView.Id);
                stickerSlotView.IsSticked = currSticker != null;
                stickerSlotView.Init();
            }
        }
    }
}
