/*
 * Turns a tap on a picture area into showing the full picture, once every sticker slot beneath it
 * is stuck. A press arms a tap flag, which a half-second timer or a SnapScroll drag clears, so
 * only quick presses without scrolling count at release. A pending OnClick handler takes
 * precedence: it runs once and is then dropped. Otherwise a half-second lock stops repeated taps
 * from calling ShowPicture twice.
 */
using DRARITEC.Album;
using DRARITEC.UI;
using System;
using System.Collections;
using System.Linq;
using UniRx;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using UnityEngine.EventSystems;

namespace DRARITEC.DormeNo.View
{
    public class UniQueArtManager : SceneObject, IPointerDownHandler, IPointerUpHandler
    {
        public event Action OnClick;

        public float Scale = 1.3f;
        public Vector2 Position = new Vector2(0, 0);

        [SerializeField] bool _isDebug;

        [Dependency]
        public AlbumState Album { get; set; }

        private StickerSlotView[] _stickers;
        private bool _lock;
        private DormeNo.UI.AlbumWindow _album;

        private bool _onClick;
        private SnapScroll _snapScroll;

        /// <summary>
        /// Debug mode skips the check. With no child slots at all, the empty list also counts as
        /// complete.
        /// </summary>
        private bool ImageComplete
        {
            get
            {
                if (_isDebug)
                {
                    return true;
                }

                var noStickedStickers = _stickers.Where(sticker => !sticker.IsSticked).ToList();
                if (noStickedStickers.Count == 0)
                {
                    return true;
                }

                return false;
            }
        }
        public void Start()
        {
            StartCoroutine(LateStart());
        }

        /// <summary>
        /// Child slots, the album window and the snap scroll are looked up at the end of the first
        /// frame rather than directly in Start.
        /// </summary>
        private IEnumerator LateStart()
        {
            yield return new WaitForEndOfFrame();

            _stickers = GetComponentsInChildren<StickerSlotView>();
            _album = FindObjectOfType<DormeNo.UI.AlbumWindow>();
            _snapScroll = FindObjectOfType<SnapScroll>();
            _snapScroll.StartDrag += SnapScrollDrag;
        }

        private void SnapScrollDrag()
        {
            _onClick = false;
        }

        #region Mono
        public void OnPointerDown(PointerEventData eventData)
        {
            _onClick = true;

            Observable.Timer(TimeSpan.FromSeconds(0.5)).Subscribe(_ =>
             {
                 _onClick = false;
             })
            .AddTo(gameObject);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (_onClick)
            {
                ActivateOpenPage();
            }
        }

        private void ActivateOpenPage()
        {
            if (OnClick != null)
            {
                OnClick.Invoke();
                OnClick = null;

                return;
            }

            if (_lock || !ImageComplete)
            {
                return;
            }

            _lock = true;
            Observable.Timer(TimeSpan.FromSeconds(0.5)).Subscribe(_ => _lock = false);

            _album.ShowPicture(this);
        }
        #endregion
    }
}
