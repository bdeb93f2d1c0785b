/*
 * Runs the pack-opening window. Show opens the next pack from AlbumState, pairs each sticker with
 * a child StickerView, and the window closes once every paired view has been clicked. A duplicates
 * slider follows AlbumState.DuplicatesProgress and gives way to a give-chest icon when it fills.
 * AlbumWindow must be assigned before Start and Show, since both read it.
 */
using System;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DRARITEC.Album;
using DRARITEC.Core;
using DRARITEC.DormeNo.View;
using DRARITEC.Statistics;
using DRARITEC.UI;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;
using UnityUi.Localization;

namespace DRARITEC.DormeNo.UI
{
    public class OpenChestWindow : DRARITEC.UI.Window
    {
        [UnityDI.Dependency]
        public AlbumState AlbumState { get; set; }
        [SerializeField] private Slider _duplicatesSlider;
        [SerializeField] private GameObject _giveChestIcon;
        [SerializeField] private GameObject _blockUI;
        [SerializeField] private GameObject _premiumDecor;
        private int _openedStickers;
        private List<Sticker> _stickers;
        private const string PremiumDecorTrigger = "PremiumDecor";
        public AlbumWindow AlbumWindow { get; set; }

        private Transform _fader;
        private Animator _animator;

        public override void Awake()
        {
            base.Awake();
            _fader = transform.Find("Fader");
            // This subscription is removed in OnDestroy, so AlbumState stops calling into the
            // window once it is destroyed.
            AlbumState.DuplicateGiven += AlbumStateOnDuplicateGiven;
            _animator = GetComponent<Animator>();
        }

        private void Start() 
        {
            // The PlayerPrefs key is a once-only flag. PlayTutorialSound writes it at once, so
            // later starts skip the line even while its playback is still deferred.
            if (!PlayerPrefs.HasKey("AlbumTutor3Complete"))
            {
                PlayTutorialSound();
            }
        }

        private void PlayTutorialSound()
        {
            string sndName = Localization.Get("SND_ALBUM_TUTOR_3");

            // While the album's own sound is playing, the tutorial line waits for its
            // SoundFinished event instead of overlapping it.
            if (AlbumWindow.AlbumSound != null && AlbumWindow.AlbumSound.ActingVariation.IsPlaying)
            {
                AlbumWindow.AlbumSound.ActingVariation.SoundFinished += delegate
                {
                    MasterAudio.PlaySound(sndName);
                };
            }
            else
            {
                MasterAudio.PlaySound(sndName);
            }

            PlayerPrefs.SetString("AlbumTutor3Complete", "true");
        }

        private void OnOpenEnd()
        {
            // Freezes and disables the animator so it stops driving the window, then lifts the
            // input blocker.
            _animator.speed = 0;
            _animator.enabled = false;
     
            _blockUI.SetActive(false);
        }

        public void SetPremium(bool premium)
        {
            if (_premiumDecor == null) return;
            Debug.Log("SetPremium");
            _premiumDecor.SetActive(premium);
        }

        public void Update() 
        {

        }

        public override void Show(bool isInvercedDirection = false)
        {
            base.Show();
            // This undoes OnOpenEnd, so the open animation can run again on every show.
            _animator.speed = 1;
            _animator.enabled = true;
            _fader.gameObject.SetActive(true);
            _duplicatesSlider.value = AlbumState.DuplicatesProgress;
            _stickers = AlbumState.OpenNextPack();
            var stickersViews = GetComponentsInChildren<StickerView>(true);

            // Stickers and views are paired by index, including inactive views. The window
            // therefore needs at least as many StickerView children as the pack has stickers.
            for (var i = 0; i < _stickers.Count; i++)
            {
                var sticker = _stickers[i];
                var stickerView = stickersViews[i];
                stickerView.Init(sticker, AlbumWindow, true);
                stickerView.Clicked += StickerViewClicked;
            }
        }

        private void AlbumStateOnDuplicateGiven()
        {
            _duplicatesSlider.value = AlbumState.DuplicatesProgress;
            // Below full progress only the slider moves. At 1, the chest icon is shown and the
            // slider restarts from 0.
            if (_duplicatesSlider.value < 1) return;
            _giveChestIcon.SetActive(true);
            _duplicatesSlider.value = 0;
        }

        private void StickerViewOnOpened(StickerView stickerView)
        {

        }

        private void StickerViewClicked(StickerView stickerView)
        {
            // Unsubscribing first means each view counts once toward _openedStickers, even if it
            // is clicked again. For example, a pack of 3 closes on the third distinct view
            // clicked.
            stickerView.Clicked -= StickerViewClicked;
            _openedStickers++;
            stickerView.StickerDataModel.ProcessAfterOpening();
            if (_openedStickers < _stickers.Count) return;
            Close();
        }

        public override void Hide()
        {
            // The counter is reset so the next Show counts clicks from zero.
            _openedStickers = 0;
            base.Hide();
            _fader.gameObject.SetActive(false);
        }

        public void OnDestroy()
        {
            AlbumState.DuplicateGiven -= AlbumStateOnDuplicateGiven;
        }
    }
}
