/*
 * Drives one album sticker card through a fixed sequence of modes. A face-down card is flipped
 * open. It then flies either into the stickers panel (new) or to the duplicate spot (duplicate)
 * and is destroyed. A sticker already in the panel is pressed to open its album page, then dragged
 * onto its slot. Init must run first, because it supplies the model, the album window and the
 * matching slot that every later step reads. Pointer presses go to CheckCards, which acts on the
 * current Mode and advances it. Pointer release either keeps a stuck card or tweens it back to the
 * panel.
 */
using DG.Tweening;
using DRARITEC.Album;
using DRARITEC.Audio;
using DRARITEC.DormeNo.UI;
using DRARITEC.Statistics;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DRARITEC.DormeNo.View
{
    public class StickerView : SceneObject, IDragHandler, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] private Sprite _goldenSprite;
        [SerializeField] private Sprite _silverSprite;
        [SerializeField] private Image _image;
        [SerializeField] private Image _cardСover;
        [SerializeField] private RectTransform _rectDublicatePosition;
        [SerializeField] private string id;
        /// <summary>
        /// True when the shown sprite is wider than it is tall. In that case the image is turned 90
        /// degrees to fit the portrait card, and dragging and returning to the panel take that
        /// rotation into account.
        /// </summary>
        private bool _isHorizontal;
        public StickerViewModes Mode;
        private StickerSlotView _correspondingSlot;
        private UnityEngine.Object _loadedResource;
        private Sprite _sprite;
        private CanvasGroup _canvasGroup;
        private AlbumWindow _albumWindow;
        private Animator _animator;
        private bool _isAnimation;
        [SerializeField] private Image _marker;
        [SerializeField] private Sprite _rare;
        [SerializeField] private Sprite _unique;
        [SerializeField] private GameObject _goldenFx;
        [SerializeField] private GameObject _rareFx;
        private GameObject _fxPrefab;
        [SerializeField] private StickerTypes _type;
        [SerializeField] private Image _regular;
        [SerializeField] private GameObject _greenGlow;
        [SerializeField] private GameObject _purpleGlow;
        private GameObject _currentGlow;
        /// <summary>
        /// Set while a ReadyToStick card is held down, so OnDrag still moves it even when the album
        /// window reports dragging as disallowed. Cleared on pointer up.
        /// </summary>
        private bool _listCurrent;

        /// <summary>
        /// Set only by Stick. StickCoroutine reads it after pointer release to decide between
        /// staying in the slot and returning to the panel.
        /// </summary>
        private bool _isSticked;

        [Dependency]
        public AlbumState Album { get; set; }

        public event Action<StickerView> OnStickerDown;
        public event Action<StickerView> OnStickerUp;
        public event Action<StickerView> OnStickerReturnToPanel;
        public event Action<StickerView> OnStickerSticked;

        public Sticker StickerDataModel { get; private set; }

        #region Mono

        public override void Awake()
        {
            base.Awake();

            _canvasGroup = GetComponent<CanvasGroup>();
            _animator = GetComponent<Animator>();
            _marker.gameObject.SetActive(false);
        }

        /// <summary>
        /// Binds the card to its model and album window. The face sprite is copied from the
        /// matching album slot, so a slot for this id must exist. Cards created in an opened mode
        /// (Mode above NotOpened) show their face and marker at once. onChest suppresses the border
        /// and the glow; OnShowBorder can turn them on later.
        /// </summary>
        public void Init(Sticker stickerModel, AlbumWindow albumWindow, bool onChest = false)
        {
            id = stickerModel.Data.Id;

            // Only Golden and Rare replace the frame sprite; Simple keeps whatever sprite the
            // prefab already has.
            if (_regular != null)
            {
                switch (stickerModel.Data.StickerType)
                {
                    case StickerTypes.Golden:
                        _regular.sprite = _goldenSprite;
                        break;
                    case StickerTypes.Rare:
                        _regular.sprite = _silverSprite;
                        break;
                }

            }

            StickerDataModel = stickerModel;

            _sprite = albumWindow.GetSlot(stickerModel.Data.Id).Image.sprite;
            _albumWindow = albumWindow;
            _correspondingSlot = _albumWindow.GetSlot(stickerModel.Data.Id);

            if (Mode > 0)
            {
                _image.sprite = _sprite;
                RotateIfNeeded();
                _marker.gameObject.SetActive(true);
            }

            if (!onChest)
            {
                UpdateStickerBorder();
            }

            _type = stickerModel.Data.StickerType;

            UpdateStickerViev(_type, onChest);
        }

        /// <summary>
        /// Picks the marker sprite, opening effect and glow by rarity. Simple hides the marker and
        /// leaves effect and glow unset, so CreateFx and the glow toggles do nothing for it.
        /// </summary>
        private void UpdateStickerViev(StickerTypes type, bool onChest)
        {
            switch (type)
            {
                case StickerTypes.Simple:
                    _marker.gameObject.SetActive(false);
                    break;

                case StickerTypes.Rare:
                    _marker.sprite = _rare;
                    _fxPrefab = _rareFx;
                    _currentGlow = _greenGlow;
                    break;
                case StickerTypes.Golden:
                    _marker.sprite = _unique;
                    _fxPrefab = _goldenFx;
                    _currentGlow = _purpleGlow;
                    break;
            };

            if (_currentGlow != null && !onChest)
            {
                _currentGlow.SetActive(true);
            }

        }

        /// <summary>
        /// The cover is shown only for ids that contain the letter A, and hidden for all others.
        /// </summary>
        private void UpdateStickerBorder()
        {
            if (!StickerDataModel.Data.Id.Contains("A"))
            {
                _cardСover.gameObject.SetActive(false);
                return;
            }
            else
            {
                _cardСover.gameObject.SetActive(true);
            }
        }

        public void OnDestroy()
        {
            Resources.UnloadAsset(_loadedResource);
        }
        #region Button
        public void OnStickerClicked()
        {
        }
        #endregion
        #endregion

        #region Drag

        /// <summary>
        /// Before Init there is no album window and dragging is allowed; after Init the window
        /// decides.
        /// </summary>
        private bool CanDrag
        {
            get
            {
                if (_albumWindow == null)
                {
                    return true;
                }

                return _albumWindow.CanDragCard;
            }
        }


        /// <summary>
        /// Moves the card under the pointer, but only in ReadyToStick mode. Raycast blocking is
        /// turned off so pointer events reach the slot beneath the dragged card rather than the
        /// card itself.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            if (!CanDrag && !_listCurrent)
            {
                return;
            }

            if (Mode != StickerViewModes.ReadyToStick)
            {
                return;
            }

            transform.position = eventData.position;

            if (_isHorizontal)
            {
                transform.rotation = Quaternion.AngleAxis(-90, Vector3.back);
            }

            _canvasGroup.blocksRaycasts = false;
        }

        /// <summary>
        /// Example: an image rect of 200x300 with a horizontal sprite is rotated 90 degrees and its
        /// size swapped to 300x200, so on screen it still covers the same upright 200x300 area.
        /// </summary>
        private void RotateIfNeeded()
        {
            var rect = _image.GetComponent<RectTransform>();
            _isHorizontal = _sprite.rect.width > _sprite.rect.height;

            if (_isHorizontal)
            {
                rect.Rotate(Vector3.back, 90);

                var tmpX = rect.sizeDelta.x;
                var tmpY = rect.sizeDelta.y;
                rect.sizeDelta = new Vector2(tmpY, tmpX);
            }
        }

        /// <summary>
        /// Flips a face-down card; only NotOpened gets past the first check. Mode advances to
        /// JustOpened before the sprite check, so a missing sprite logs an error and leaves the
        /// card in JustOpened without flipping or effects.
        /// </summary>
        public void Open()
        {
            if (Mode > 0)
            {
                return;
            }

            Mode = Mode + 1;

            if (_sprite == null)
            {
                Debug.LogError("Sprite not found =" + id);
                return;
            }
            _image.sprite = _sprite;
            _isHorizontal = _sprite.texture.width > _sprite.texture.height;

            RotateIfNeeded();

            // The Flip parameter starts the flip animation on the card's Animator.
            _animator.SetBool("Flip", true);

            CreateFx();
        }

        /// <summary>
        /// The effect is parented to the card, centred, reset to unit scale and made the last
        /// sibling, so it draws above the card's other children.
        /// </summary>
        private void CreateFx()
        {
            if (_fxPrefab != null)
            {
                var fxSticker = Instantiate(_fxPrefab, transform);
                fxSticker.transform.localPosition = Vector3.zero;
                fxSticker.transform.localScale = Vector3.one;
                fxSticker.transform.SetAsLastSibling();
                fxSticker.gameObject.SetActive(true);
            }
        }

        public event Action<StickerView> Opened;

        public event Action<StickerView> Clicked;

        private void OnClicked()
        {
            var handler = Clicked;
            if (handler != null)
            {
                handler(this);
            }
        }

        /// <summary>
        /// Ends an animation step: it stops the Animator, clears the busy flag and calls
        /// CheckCards, which acts on the new Mode. For example, after the flip (JustOpened) the
        /// card is sent away without another press.
        /// </summary>
        private void OnEndOpen()
        {
            _animator.enabled = false;
            _isAnimation = false;
            CheckCards();
        }

        /// <summary>
        /// Shows the marker for Rare and Golden, the cover according to the id, and the glow,
        /// including for cards initialised with onChest.
        /// </summary>
        private void OnShowBorder()
        {
            if (_type == StickerTypes.Golden || _type == StickerTypes.Rare)
            {
                _marker.gameObject.SetActive(true);
            }

            UpdateStickerBorder();

            if (_currentGlow != null)
            {
                _currentGlow.SetActive(true);
            }
        }

        /// <summary>
        /// State machine for presses. _isAnimation blocks re-entry while a flip or fly-away is
        /// running. Every case except ReadyToStick advances Mode by one; ReadyToStick stays put and
        /// prepares the drag.
        /// </summary>
        private void CheckCards()
        {
            if (_isAnimation)
            {
                return;
            }

            switch (Mode)
            {
                case StickerViewModes.NotOpened:
                    _isAnimation = true;
                    Sound.CardUpend.Play();
                    Open();
                    break;

                case StickerViewModes.JustOpened:
                    _isAnimation = true;
                    // Duplicates shrink to zero while flying to the duplicate spot, then are
                    // destroyed. New stickers fly to the stickers panel, are added through the
                    // album window and are then destroyed. Both tweens take half a second.
                    if (StickerDataModel.IsDuplicate)
                    {
                        Sound.CardTakeDouble.Play();
                        transform.DOMove(_rectDublicatePosition.transform.position, 0.5f);
                        transform.DOScale(0, 0.5f).OnComplete(() =>
                        {
                            Destroy(gameObject);
                        });
                    }
                    else
                    {
                        StatsCollector.LogEvent(string.Format("Album_sticker_{0}_gained", id));
                        Sound.CardTake.Play();
                        transform.DOMove(_albumWindow.StickersPanel.position, 0.5f).OnComplete(() =>
                        {
                            transform.SetParent(_albumWindow.StickersPanel);
                            _albumWindow.AddSticker(StickerDataModel);
                            Destroy(gameObject);
                        });
                    }
                    // Clicked fires and Mode advances immediately, before the tween finishes.
                    OnClicked();
                    Mode = Mode + 1;
                    break;

                // Opens the page holding this sticker's slot and highlights the slot, then moves
                // on to ReadyToStick so the next press starts a drag.
                case StickerViewModes.OnTheCorrespondingPage:
                    Mode = Mode + 1;
                    _albumWindow.OpenPageWithSlot(StickerDataModel.Data.Id);
                    _correspondingSlot.Highlight(true);

                    if (OnStickerDown != null)
                    {
                        OnStickerDown(this);
                    }

                    break;

                // Raycast blocking is turned off at press time so the slot can receive the drop.
                // _listCurrent lets OnDrag move the card even if the window blocks dragging.
                case StickerViewModes.ReadyToStick:
                    _albumWindow.OpenPageWithSlot(StickerDataModel.Data.Id);
                    _listCurrent = true;

                    _correspondingSlot.Highlight(true);
                    _canvasGroup.blocksRaycasts = false;

                    if (OnStickerDown != null)
                    {
                        OnStickerDown(this);
                    }

                    break;
            }
        }

        /// <summary>
        /// Presses are ignored entirely while the album window disallows card dragging.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            if (!CanDrag)
            {
                return;
            }

            CheckCards();
        }

        /// <summary>
        /// Records the sticker in AlbumState, then parents the card to the slot and stretches it to
        /// the slot's size at the slot's anchored origin. Raycasts stay off, so the stuck card no
        /// longer reacts to the pointer.
        /// </summary>
        public void Stick(Transform parent)
        {
            _isSticked = true;

            Album.Stick(StickerDataModel);
            _canvasGroup.blocksRaycasts = false;

            transform.SetParent(parent);
            transform.localScale = Vector3.one;

            var transformRect = GetComponent<RectTransform>();
            var parentRect = parent.GetComponent<RectTransform>();

            transformRect.anchoredPosition = Vector2.zero;
            transformRect.sizeDelta = parentRect.GetComponent<RectTransform>().sizeDelta;


            if (OnStickerSticked != null)
            {
                OnStickerSticked(this);
            }
        }

        /// <summary>
        /// The card is reparented to the panel at once, keeping its world position, while the tween
        /// moves it there. OnStickerReturnToPanel fires only when the half-second move completes.
        /// </summary>
        public void ReturnToThePanel()
        {
            if (_isHorizontal)
            {
                transform.DORotate(Vector3.zero, 0.5f);
            }

            transform.DOMove(_albumWindow.StickersPanel.position, 0.5f).OnComplete(() =>
            {
                if (OnStickerReturnToPanel != null)
                {
                    OnStickerReturnToPanel(this);
                }
            });

            this.transform.parent = _albumWindow.StickersPanel.transform;
        }

        /// <summary>
        /// Always restores raycasts and removes the slot highlight. Only a ReadyToStick card then
        /// goes through StickCoroutine.
        /// </summary>
        public void OnPointerUp(PointerEventData eventData)
        {
            _listCurrent = false;

            if (OnStickerUp != null)
            {
                OnStickerUp(this);
            }

            _canvasGroup.blocksRaycasts = true;

            if (Mode == StickerViewModes.ReadyToStick)
            {
                this.StartCoroutine(StickCoroutine());
            }

            _correspondingSlot.Highlight(false);
        }

        /// <summary>
        /// Waits until the end of the frame so that a Stick call made later in the same frame is
        /// visible through _isSticked. A stuck card loses its marker, cover and glow, has its image
        /// resized to the card's own size, and plays its effect.
        /// </summary>
        private IEnumerator StickCoroutine()
        {
            yield return new WaitForEndOfFrame();

            if (!_isSticked)
            {
                ReturnToThePanel();
            }
            else
            {
                _marker.gameObject.SetActive(false);
                _cardСover.gameObject.SetActive(false);

                if (_currentGlow != null)
                {
                    _currentGlow.SetActive(false);
                }

                _image.GetComponent<RectTransform>().sizeDelta = this.GetComponent<RectTransform>().sizeDelta;
                CreateFx();
            }

        }

        /// <summary>
        /// On any focus change, gained or lost, a card in OnTheCorrespondingPage or ReadyToStick
        /// receives a synthetic pointer release at the current mouse position, so a held card is
        /// let go.
        /// </summary>
        private void OnApplicationFocus(bool focus)
        {
            if (Mode != StickerViewModes.ReadyToStick && Mode != StickerViewModes.OnTheCorrespondingPage)
            {
                return;
            }

            var eventData = new PointerEventData(EventSystem.current)
            {
                position = Input.mousePosition
            };

            OnPointerUp(eventData);
        }
        #endregion

        /// <summary>
        /// Order matters: the code compares Mode with 0 and advances it with Mode + 1, so
        /// declaration order is the progression order.
        /// </summary>
        public enum StickerViewModes
        {
            NotOpened,
            JustOpened,
            OnTheCorrespondingPage,
            ReadyToStick,
        }
    }

}
