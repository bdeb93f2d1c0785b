/*
 * Drives the album screen: it lays out the loose stickers in a panel, lets them be dragged onto
 * page slots, scrolls between pages through a SnapScroll, and hands out milestone prizes as the
 * stuck-sticker count grows. Awake wires the page, scroll and purchase events and stores the
 * starting count, and Start opens the first page. Update polls the album state every frame and
 * rebuilds the sticker list when the panel's children change. A sticker stuck on a page feeds
 * AddPrizes, which marks the prize in AlbumState, saves it and fires an animator trigger. A
 * one-second Lock flag stops the chest, page and close actions from repeating too quickly.
 */
using System;
using System.Collections;
using System.Linq;
using DarkTonic.MasterAudio;
using DG.Tweening;
using DRARITEC.Album;
using DRARITEC.Audio;
using DRARITEC.Generic.Monads;
using DRARITEC.DormeNo.InAppPurchase;
using DRARITEC.DormeNo.View;
using DRARITEC.Statistics;
using DRARITEC.UI;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityDI;
using UnityUi.Localization;

namespace DRARITEC.DormeNo.UI
{
    public class AlbumWindow : Window
    {
        /// <summary>
        /// Parent of the loose StickerView objects; its last child is the one shown on top of the
        /// pile.
        /// </summary>
        [SerializeField] private Transform _stickersPanel;
        [SerializeField] private Transform _chestPanel;
        [SerializeField] private Window _pagesWindow;
        [SerializeField] private Animator _cardsAnimator;
        [SerializeField] private GameObject _premiumDecor;
        /// <summary>
        /// Shown while a sticker is being dragged and hidden again when it is put down, through
        /// ShowObject.
        /// </summary>
        [SerializeField] private GameObject[] _hiddenObjects;

        /// <summary>
        /// Overlay that holds the enlarged picture clone made by ShowPicture.
        /// </summary>
        [SerializeField] private GameObject _pictureFader;
        
        
        [SerializeField] private GameObject _counter;
        [SerializeField] private Text _counterText;


        /// <summary>
        /// Parallel arrays indexed by prize: 0 for Kuba, 1 for Kino and 2 for the chest prizes.
        /// _charImage and _charIcon must be at least as long as _awardReady, because the reset loop
        /// walks all three by that length.
        /// </summary>
        [Space(5)] [Header("Для выдачи персонажей")] 
        [SerializeField] private GameObject[] _awardReady;
        [SerializeField] private GameObject[] _charImage;
        [SerializeField] private GameObject[] _charIcon;
        
        
        [SerializeField] private GameObject _progresDetails;


        /// <summary>
        /// Injected before Awake runs, which reads AlbumState and subscribes to PurchaseProcessor
        /// straight away.
        /// </summary>
        [Dependency] public AlbumState AlbumState { get; set; }
        [Dependency] public PurchaseProcessor PurchaseProcessor { get; set; }
        [Dependency] public Container Container { get; set; }
        public Transform StickersPanel { get { return _stickersPanel; } }

        public PlaySoundResult AlbumSound { get; private set; }

        /// <summary>
        /// Fired with the new open state whenever the progress details panel is toggled.
        /// </summary>
        public event Action<bool> ProgressDetailsShow;
        public event Action StikedStickersCountChanged;
        /// <summary>
        /// Fired with true when AddPrizes grants a prize and with false when the player collects
        /// it.
        /// </summary>
        public event Action<bool> GetPrize;

        /// <summary>
        /// Tracks the details panel, so hidden stickers stay hidden and chest clicks are ignored
        /// while it is open.
        /// </summary>
        private bool _isProgressDetailsOpen;

        /// <summary>
        /// Set by AddPrizeByStickers and read by OnKubaGetClick to choose between the KubaGet and
        /// ChestGet triggers.
        /// </summary>
        private bool _isCharacterPrize = false;

        public bool CanDragCard { get { return _SnapScroll.CanDrag; } }

        private PageView[] _pages;
        public PageView CurrentPageView
        {
            get
            {
                return _curentPage;
            }
            set
            {
                _curentPage = value;
                Debug.Log("_curentPage" + (_curentPage != null ? _curentPage.name : "null"));
            }
        }

        private OpenChestWindow _openChestWindow;
        private StickerSlotView[] _slotViews;

        private SnapScroll _SnapScroll;

        private IDisposable _duplicatesObserver;

        /// <summary>
        /// Sticker count already shown by the window animation; the animation events move it toward
        /// AlbumState.StikerCount.
        /// </summary>
        private int _lastSticker;
        /// <summary>
        /// Amount added to _lastSticker at each intermediate animation event, e.g. 45 stuck and 42
        /// shown gives a step of 3.
        /// </summary>
        private int _stickerStep;

        private Animator _windowAnimator;

        private bool _playStickerAnimation;

        private const string PremiumDecorTrigger = "PremiumDecor";

        private StickerView[] _stickers;
        private StickerView _stickerPrefab;
        private GameObject currentPicture;
        private PageView _curentPage;
        private bool _lock;
        private bool isStickerLock;

        /// <summary>
        /// Setting this to true also starts a one-second timer that clears it, so each guarded
        /// action can run at most once per second.
        /// </summary>
        private bool Lock
        {
            get
            {
                return _lock;
            }
            set
            {
                if (value)
                {
                    Observable.Timer(TimeSpan.FromSeconds(1))
                        .Subscribe(_ => { _lock = false; });
                }
                _lock = value;
            }
        }

        /// <summary>
        /// Order matters: the sticker list is built before the coroutines run at end of frame and
        /// hide every sticker except the top one. Prizes whose thresholds were passed in an earlier
        /// session are granted here. The tutorial voice line plays only while its PlayerPrefs key
        /// is missing.
        /// </summary>
        public override void Awake()
        {
            base.Awake();

            _pages = GetComponentsInChildren<PageView>();
            _pages.ForEach(page => page.OnStickerDone += OnStickerDone);
            _slotViews = GetComponentsInChildren<StickerSlotView>();

            PurchaseProcessor.ProductPurchased += AddAfterPurchase;
			_SnapScroll = GetComponentInChildren<SnapScroll>();

            _SnapScroll.PageChanged += SnapScrollOnPageChanged;
            _SnapScroll.StartDrag += ActivateAllPages;
            _SnapScroll.StartChangingPage += SnapScrollOnStartChangingPage;

            _windowAnimator = GetComponent<Animator>();

            _lastSticker = AlbumState.StikerCount;

            UpdateStickerViewView();

            ProgressDetailsShow += DisableStickers;
            StartCoroutine(ShowProgressDetails());
            StartCoroutine(WaitStickersInitAndDisable());

            if(!PlayerPrefs.HasKey("AlbumTutor2Complete"))
            {
                PlayTutorialSound();
            }

            //Проверка и добавление пригзов
            CheckAndAddPrizes();
        }

        /// <summary>
        /// Runs after Awake and shows the page whose GameObject name contains "AlbumsPage",
        /// together with its neighbours.
        /// </summary>
        private void Start()
        {
            var pageViewNeedsOpenFirst = _pages.FirstOrDefault(x => x.gameObject.name.Contains("AlbumsPage"));
            UpdateVisiblePage(pageViewNeedsOpenFirst);
        }

        /// <summary>
        /// Waits one frame so the stickers exist before the pile is hidden, and hides all of them
        /// if the details panel opened first.
        /// </summary>
        private IEnumerator WaitStickersInitAndDisable()
        {
            yield return new WaitForEndOfFrame();
            DisableStickers(_isProgressDetailsOpen);
        }

        /// <summary>
        /// Grants at most one missing prize per call, the lowest threshold reached. With 65
        /// stickers and no Chest30, it grants Chest30; OnKubaGetClick calls this again, and that
        /// call grants Kino. AddPrizes is passed the exact threshold, so its equality checks match.
        /// </summary>
        private void CheckAndAddPrizes()
        {
            int kolStick = AlbumState.StikerCount;

            if (kolStick >= 30 && !AlbumState.Data.AlbumPrizes.Contains(AlbumPrizes.Chest30))
            {
                AddPrizes(30);
            } 
            else if (kolStick >= 60 && !AlbumState.Data.AlbumPrizes.Contains(AlbumPrizes.Kino))
            {
                AddPrizes(60);
            } 
            else if (kolStick >= 80 && !AlbumState.Data.AlbumPrizes.Contains(AlbumPrizes.Chest80))
            {
                AddPrizes(80);
            } 
            else if (kolStick >= 100 && !AlbumState.Data.AlbumPrizes.Contains(AlbumPrizes.Chest100))
            {
                AddPrizes(100);
            } 
            else if (kolStick >= 114 && !AlbumState.Data.AlbumPrizes.Contains(AlbumPrizes.Kuba))
            {
                AddPrizes(114);
            }



        }

        /// <summary>
        /// Makes every sticker invisible and unclickable, then, unless isAllStickers is true, shows
        /// only the last StickerView under the panel, which is the top of the pile. The shown
        /// sticker blocks raycasts so it can still be dragged, even though interactable stays
        /// false.
        /// </summary>
        private void DisableStickers(bool isAllStickers = false)
        {
            if (_stickers == null || _stickers.Length == 0)
            {
                return;
            }

            var lastSticker = StickersPanel.transform.GetComponentsInChildren<StickerView>().LastOrDefault();
            foreach (var sticker in _stickers)
            {
                var stickCanvasGroup = sticker.gameObject.GetComponent<CanvasGroup>();
                stickCanvasGroup.alpha = 0;
                stickCanvasGroup.interactable = false;
                stickCanvasGroup.blocksRaycasts = false;
            }

            if (!isAllStickers)
            {
                var stickerCanvasGroup = lastSticker.gameObject.GetComponent<CanvasGroup>();
                stickerCanvasGroup.alpha = 1;
                stickerCanvasGroup.interactable = false;
                stickerCanvasGroup.blocksRaycasts = true;
            }
        }

        /// <summary>
        /// Waits to the end of the first frame, then opens the details panel once if AlbumState
        /// requests it and clears that request.
        /// </summary>
        IEnumerator ShowProgressDetails()
        {
            yield return new WaitForEndOfFrame();
            if (AlbumState.ShowProgressDetailsWindowOnAwake)
            {
                ShowProgressDetails(true);
                AlbumState.ShowProgressDetailsWindowOnAwake = false;
            }
        }

        /// <summary>
        /// Has no effect once the album is filled. Otherwise it switches the panel's input, sets
        /// the animator's Details bool and notifies listeners, and DisableStickers is one of them.
        /// </summary>
        private void ShowProgressDetails(bool show)
        {
            if (AlbumState.IsFilled)
            {
                return;
            }

            var progresCanvasGroup = _progresDetails.GetComponent<CanvasGroup>();
            progresCanvasGroup.blocksRaycasts = show;
            progresCanvasGroup.interactable = show;

            _windowAnimator.SetBool("Details", show);
            _isProgressDetailsOpen = show;

            if (ProgressDetailsShow != null)
            {
                ProgressDetailsShow(show);
            }
        }

        public void OnProgressDetailsButtonClicked()
        {
            // Reads the animator bool rather than _isProgressDetailsOpen, so the toggle follows
            // what the animator currently shows.
            bool isOpen = _windowAnimator.GetBool("Details");
            ShowProgressDetails(!isOpen);
        }

        /// <summary>
        /// Saves the handle in AlbumSound and writes the completion key, so later sessions skip the
        /// line.
        /// </summary>
        private void PlayTutorialSound()
        {
            string soundName = Localization.Get("SND_ALBUM_TUTOR_2");
            AlbumSound = MasterAudio.PlaySound(soundName);
            PlayerPrefs.SetString("AlbumTutor2Complete", "true");
        }

        private void SnapScrollOnStartChangingPage()
        {
            Sound.AlbumPage.Play();
        }

        /// <summary>
        /// isStickerLock ignores repeat calls for one second, and AddTo ends that timer when this
        /// object is destroyed. The picture is cloned under the fader at the source's position,
        /// starts at zero scale and grows to its configured scale over half a second. A click on
        /// the clone calls HidePicture.
        /// </summary>
        public void ShowPicture(UniQueArtManager uniQueArtManager)
        {
            if (isStickerLock)
            {
                return;
            }

            isStickerLock = true;
            Observable.Timer(TimeSpan.FromSeconds(1))
                .Subscribe(_ => { isStickerLock = false;})
                .AddTo(gameObject);
            
            currentPicture = Instantiate(uniQueArtManager.gameObject, _pictureFader.transform);

            float finalScale = uniQueArtManager.Scale;

            currentPicture.transform.localScale = new Vector3(0, 0, 0);
            UniQueArtManager uniQueArtManagerClone = currentPicture.GetComponent<UniQueArtManager>();
            var rect = currentPicture.GetComponent<RectTransform>();
            rect.anchoredPosition = new Vector2(uniQueArtManager.Position.x, uniQueArtManager.Position.y);

            uniQueArtManagerClone.OnClick += HidePicture;
            
            _pictureFader.SetActive(true);
            currentPicture.transform.DOScale(finalScale, 0.5f);
        }

        /// <summary>
        /// Hides the fader and destroys the current clone, if there is one.
        /// </summary>
        public void HidePicture()
        {
            _pictureFader.SetActive(false);
            if(currentPicture != null) Destroy(currentPicture);
        }
        
        /// <summary>
        /// Shows the packs badge only when the sticker pack stack is not empty, and writes the
        /// stack size into it.
        /// </summary>
        private void UpdateCounterIcon()
        {
            if(AlbumState.Data.StickerPacksStack.Count == 0)
            {
                _counter.gameObject.SetActive(false);
            } else {
                _counter.gameObject.SetActive(true);
                _counterText.text = AlbumState.Data.StickerPacksStack.Count.ToString();
            }
        }

        /// <summary>
        /// Rescans the panel for StickerView children. Each handler is removed before it is added
        /// again, so repeated rescans from Update never attach a handler twice to the same sticker.
        /// </summary>
        private void UpdateStickerViewView()
        {
            _stickers = null;

            _stickers = StickersPanel.transform.GetComponentsInChildren<StickerView>();

            if (_stickers.Length == 0)
            {
                return;
            }

            _stickers.ForEach(sticker =>
            {
                sticker.OnStickerUp -= StickerOnStickerUp;
                sticker.OnStickerDown -= StickerOnStickerDown;
                sticker.OnStickerReturnToPanel -= StickerOnStickerReturnToPanel;
                sticker.OnStickerSticked -= StickerOnStickerSticked;

                sticker.OnStickerUp += StickerOnStickerUp;
                sticker.OnStickerDown += StickerOnStickerDown;
                sticker.OnStickerReturnToPanel += StickerOnStickerReturnToPanel;
                sticker.OnStickerSticked += StickerOnStickerSticked;


            });
        }

        /// <summary>
        /// After a sticker lands, the pile is reset to show the next sticker. AddPrizes is then
        /// tried with the new count, and it only acts when the count equals a threshold exactly.
        /// Last, listeners are notified and _lastSticker catches up.
        /// </summary>
        private void StickerOnStickerSticked(StickerView view)
        {
            DisableStickers();
            AddPrizes(AlbumState.StikerCount);
            if (StikedStickersCountChanged != null)
            {
                StikedStickersCountChanged();
            }
            _lastSticker = AlbumState.StikerCount;
        }

        /// <summary>
        /// A sticker dropped back is hidden again along with the rest when the details panel is
        /// open.
        /// </summary>
        private void StickerOnStickerReturnToPanel(StickerView view)
        {
            DisableStickers(_isProgressDetailsOpen);
        }

        private void UpdateHiddenObject(bool show)
        {
            _hiddenObjects.ForEach(hide => { ShowObject(hide, show); });
        }

        /// <summary>
        /// Moves the target slot, and its parent, to the end of their sibling lists so the slot
        /// draws above the other UI. A missing slot is only logged.
        /// </summary>
        private void UpdateStickerSibling(StickerView sticker)
        {
            var slot = _slotViews.Where(_slot => _slot.Id == sticker.StickerDataModel.Data.Id).FirstOrDefault();
            if (slot == null)
            {
                Debug.LogError("Slot not found: " + sticker.StickerDataModel.Data.Id);
            }
            else
            {
                slot.transform.SetAsLastSibling();
                slot.transform.parent.SetAsLastSibling();
            }
        }

        /// <summary>
        /// Called when the sticker is let go: it shows the hidden objects again and brings its slot
        /// to the front.
        /// </summary>
        private void StickerOnStickerUp(StickerView sticker)
        {
            UpdateStickerSibling(sticker);
            UpdateHiddenObject(true);
        }

        /// <summary>
        /// Turns off the Image component together with the GameObject when one is present.
        /// </summary>
        private void ShowObject(GameObject obj, bool show)
        {
            obj.SetActive(show);
            Image image = obj.GetComponent<Image>();
            if(image != null)
            {
                image.enabled = show;
            }
        }

        /// <summary>
        /// Moves the grabbed sticker out of the panel into the panel's parent and makes it the last
        /// sibling, so it draws above the panel while dragged.
        /// </summary>
        private void StickerOnStickerDown(StickerView sticker)
        {
            sticker.transform.parent = StickersPanel.transform.parent;
            sticker.transform.SetAsLastSibling();

            UpdateHiddenObject(false);
            UpdateStickerSibling(sticker);
        }

        private void ShowChestPanel(bool Show)
        {
            _chestPanel.gameObject.SetActive(Show);
        }

        /// <summary>
        /// Has no effect when no decor is assigned; otherwise the decor is fully visible for a
        /// premium next pack and invisible for any other.
        /// </summary>
        private void UpdateButtonPremium(bool premium)
        {
            if (_premiumDecor == null)
                return;
            var decorAlpha = premium ? 1 : 0;
            _premiumDecor.GetComponent<CanvasGroup>().alpha = decorAlpha;
        }

        /// <summary>
        /// Scrolling is unlocked again only after the new page and its neighbours are shown.
        /// </summary>
        private void SnapScrollOnPageChanged(PageView page)
        {
            UpdateVisiblePage(page);
            _SnapScroll.UnlockScrolling();
        }

        /// <summary>
        /// Shows only the chosen page and the pages directly next to it by sibling index, e.g.
        /// index 3 shows indices 2, 3 and 4 and hides the rest.
        /// </summary>
        private void UpdateVisiblePage(PageView page)
        {
            CurrentPageView = page;
            int index = page.transform.GetSiblingIndex();
            _pages.ForEach(pageTemp =>
            {
                int indexTemp = pageTemp.transform.GetSiblingIndex();

                if (indexTemp == index || indexTemp == index + 1 || indexTemp == index - 1)
                {
                    pageTemp.ShowPage(true);

                }
                else
                {
                    pageTemp.ShowPage(false);
                }
            });
        }

        /// <summary>
        /// Shows every page before a drag or jump, so pages passed on the way are visible during
        /// the scroll.
        /// </summary>
        private void ActivateAllPages()
        {
            _pages.ForEach(pageTemp =>
            {
                pageTemp.ShowPage(true);

            });
        }

        /// <summary>
        /// Returns the first slot with that id, or null after logging an error.
        /// </summary>
        public StickerSlotView GetSlot(string slotId)
        {
            StickerSlotView slotView = _slotViews.Where(s => s.Id == slotId).FirstOrDefault();
            if (slotView != null)
            {
                return slotView;
            }
            else
            {
                Debug.LogError("slotId=" + slotId + " not found");
                return null;
            }
        }

        /// <summary>
        /// Polled every frame: the counter badge, the cards animator's Full flag, the premium
        /// decor, and a rescan of the stickers whenever the panel's child count no longer matches
        /// the cached array.
        /// </summary>
        public void Update()
        {
            UpdateCounterIcon();
            _cardsAnimator.SetBool("Full", AlbumState.UstickedStickers.Count > 0);
            UpdateButtonPremium(AlbumState.NextPackIsPremium);

            if(_stickers!=null)
            {
                if (_stickers.Length != StickersPanel.transform.childCount)
                {
                    UpdateStickerViewView();
                }
            } else
            {
                UpdateStickerViewView();
            }

        }

        /// <summary>
        /// Subscribed in Awake to every page's OnStickerDone.
        /// </summary>
        public void OnStickerDone(PageView page)
        {
            _windowAnimator.SetTrigger("sticker");
        }

        /// <summary>
        /// Loads the sticker prefab from the UI bundle before CreateSticker needs it, so Open must
        /// run before AddSticker or CreateSticker.
        /// </summary>
        public override void Open()
        {
            base.Open();
            _pagesWindow.Show(false);

            var stickerPrefab = UIController.BundleUi.LoadAsset<GameObject>("Sticker");
            _stickerPrefab = stickerPrefab.GetComponent<StickerView>();
            CreateSticker();
        }

        /// <summary>
        /// Puts one new sticker at the panel's origin and makes it the last sibling, so it lands on
        /// top of the pile.
        /// </summary>
        public void AddSticker(Sticker sticker)
        {
            StickerView stickerView = Instantiate(_stickerPrefab);
            stickerView.transform.SetParent(_stickersPanel);
            stickerView.transform.localScale = Vector3.one;
            stickerView.transform.localPosition = Vector3.zero;
            stickerView.Mode = StickerView.StickerViewModes.OnTheCorrespondingPage;
            stickerView.Init(sticker, this);
            stickerView.Open();
            stickerView.transform.SetAsLastSibling();
        }

        /// <summary>
        /// Adds one view per unstuck sticker in AlbumState, in list order, so the last one ends up
        /// on top.
        /// </summary>
        public void CreateSticker()
        {
            AlbumState.UstickedStickers.ForEach(sticker =>
           {
               StickerView stickerView = Instantiate(_stickerPrefab);
               stickerView.transform.SetParent(_stickersPanel);
               stickerView.transform.localScale = Vector3.one;
               stickerView.transform.localPosition = Vector3.zero;
               stickerView.Mode = StickerView.StickerViewModes.OnTheCorrespondingPage;
               stickerView.Init(sticker, this);
               stickerView.Open();
           });

        }

        /// <summary>
        /// Records how many newly stuck stickers the animation must count through, then starts it.
        /// </summary>
        private void PlayAnimationSticker()
        {
            _stickerStep = AlbumState.StikerCount - _lastSticker;
            _windowAnimator.SetTrigger("sticker");

        }

        /// <summary>
        /// Animator event: moves the shown count on by one step.
        /// </summary>
        private void OnStickerAnimationEvent()
        {
            _lastSticker += _stickerStep;
        }

        /// <summary>
        /// Animator event: snaps the shown count to the real total, so any step rounding is
        /// cleared.
        /// </summary>
        private void OnStickerAnimationEventFinal()
        {
            _lastSticker = AlbumState.StikerCount;
        }

        private void OnEndStickerAnimationEvent()
        {
            _playStickerAnimation = false;
        }
        
        
        /// <summary>
        /// Each threshold needs an exact count match and a prize not already held. An analytics
        /// goal from 1 to 5 is logged per prize. If any branch ran, the trigger name is no longer
        /// AlbumIdle, GetPrize(true) is raised and that trigger fires; otherwise AlbumIdle fires.
        /// </summary>
        private void AddPrizes(int stickerCount)
        {
            string animationName = "AlbumIdle";
            
            
            if (stickerCount == 30 && !AlbumState.Data.AlbumPrizes.Contains(AlbumPrizes.Chest30))
            {
                Debug.Log("Выдача сундука за 30 наклеек");
                animationName = AddPrizeByStickers(AlbumPrizes.Chest30);
                IAPLoggingHelper.LogIAPEvent(IAPGroups.Album, IAPLogKeys.goals, 1.ToString());
            }
            if (stickerCount == 60 && !AlbumState.Data.AlbumPrizes.Contains(AlbumPrizes.Kino))
            {
                Debug.Log("Выдача Кино за 60 наклеек");
                animationName = AddPrizeByStickers(AlbumPrizes.Kino);
                IAPLoggingHelper.LogIAPEvent(IAPGroups.Album, IAPLogKeys.goals, 2.ToString());
            }
            if (stickerCount == 80 && !AlbumState.Data.AlbumPrizes.Contains(AlbumPrizes.Chest80))
            {
                Debug.Log("Выдача сундука за 80 наклеек");
                animationName = AddPrizeByStickers(AlbumPrizes.Chest80);
                IAPLoggingHelper.LogIAPEvent(IAPGroups.Album, IAPLogKeys.goals, 3.ToString());
            }
            if (stickerCount == 100 && !AlbumState.Data.AlbumPrizes.Contains(AlbumPrizes.Chest100))
            {
                Debug.Log("Выдача сундука за 100 наклеек");
                animationName = AddPrizeByStickers(AlbumPrizes.Chest100);
                IAPLoggingHelper.LogIAPEvent(IAPGroups.Album, IAPLogKeys.goals, 4.ToString());
            }
            if (stickerCount == 114 && !AlbumState.Data.AlbumPrizes.Contains(AlbumPrizes.Kuba))
            {
               animationName = AddPrizeByStickers(AlbumPrizes.Kuba);
                IAPLoggingHelper.LogIAPEvent(IAPGroups.Album, IAPLogKeys.goals, 5.ToString());

            }
            
            if (animationName != "AlbumIdle")
            {
                if (GetPrize != null)
                {
                    GetPrize(true);
                }
            }

            _windowAnimator.SetTrigger(animationName);



        }
        
        /// <summary>
        /// Returns AlbumIdle when the prize is already held. Otherwise it clears all award visuals,
        /// shows the one for this prize, saves the state, plays the completion sound and returns
        /// the trigger name kuba.
        /// </summary>
        private string AddPrizeByStickers(AlbumPrizes prize)
        {
            if ( AlbumState.Data.AlbumPrizes.Contains(prize))
            {
                return "AlbumIdle";
            }
            
            
            for (int i = 0; i < _awardReady.Length; i++)
            {
                _awardReady[i].SetActive(false);
                _charIcon[i].SetActive(false);
                _charImage[i].SetActive(false);
            }
            
            
            
            // Every prize whose enum name contains "Chest" shares award slot 2 and also adds a
            // premium sticker pack.
            if(prize.ToString().Contains("Chest"))
            {
                _isCharacterPrize = false;
                AlbumState.Data.AlbumPrizes.Add(prize);
                
                _awardReady[2].SetActive(true);
                _charIcon[2].SetActive(true);
                _charImage[2].SetActive(true);

                // The pack is resolved from the container by name and marked premium before it
                // goes into AlbumState.
                var sticksPack = Container.Resolve<StickersPack>("PremiumStickerPack");
                sticksPack.SetPremium();
                AlbumState.CustomAddStickerPack(sticksPack);

                AlbumState.Save();

            }

            if(prize == AlbumPrizes.Kino)
            {
                _isCharacterPrize = true;
                AlbumState.Data.KinoAlreadyGet = true;
                AlbumState.Data.AlbumPrizes.Add(AlbumPrizes.Kino);
                
                _awardReady[1].SetActive(true);
                _charIcon[1].SetActive(true);
                _charImage[1].SetActive(true);
                
                AlbumState.Save();
            }
            
                        
            if(prize == AlbumPrizes.Kuba)
            {
                _isCharacterPrize = true;
                AlbumState.Data.KubaAllreadyGet = true;
                AlbumState.Data.AlbumPrizes.Add(AlbumPrizes.Kuba);
                
                _awardReady[0].SetActive(true);
                _charIcon[0].SetActive(true);
                _charImage[0].SetActive(true);
                
                AlbumState.Save();
            }

            Sound.AlbumComplete.Play();

            // Makes an open chest window visible and clickable again, if one exists.
            var OpenChestWindow = UIController.GetOpenedWindowByName("OpenChestWindow");
            if(OpenChestWindow != null)
            {
                var canvasGroup = OpenChestWindow.GetComponent<CanvasGroup>();
                if (canvasGroup != null)
                {
                    canvasGroup.alpha = 1f;
                    canvasGroup.interactable = true;
                    canvasGroup.blocksRaycasts = true;
                }
            }
            
            return "kuba";
        }

        private void CubaEndAnimation()
        {
        }

        /// <summary>
        /// Builds the offer window name from the offer settings supplied by ChestOfferTools.
        /// </summary>
        private string GetChestOfferName()
        {
            int days;
            int n;
            ChestOfferTools.GetChestOfferSettings(out days, out n);
            var chestOfferName = ChestOfferTools.GetChestOfferName(days, n);
            return chestOfferName;
        }

        /// <summary>
        /// The collect button plays the character or chest animation chosen when the prize was
        /// granted, restores the chest window, and runs CheckAndAddPrizes so the next pending
        /// prize, if any, is granted.
        /// </summary>
        public void OnKubaGetClick()
        {
            
            string animationName = _isCharacterPrize ? "KubaGet" : "ChestGet";
            
            _windowAnimator.SetTrigger(animationName);
            if (GetPrize != null)
            {
                GetPrize(false);
            }

            var OpenChestWindow = UIController.GetOpenedWindowByName("OpenChestWindow");
            if(OpenChestWindow != null)
            {
                var canvasGroup = OpenChestWindow.GetComponent<CanvasGroup>();
                if (canvasGroup != null)
                {
                    canvasGroup.alpha = 1f;
                    canvasGroup.interactable = true;
                    canvasGroup.blocksRaycasts = true;
                }
            }
            CheckAndAddPrizes();
            
        }

        /// <summary>
        /// With no unstuck stickers it opens the chest offer; otherwise it moves the panel's first
        /// child to the window's position.
        /// </summary>
        public void OnStickersButtonClicked()
        {
            if (AlbumState.UstickedStickers.Count == 0)
            {
                var chest = UIController.OpenWindow(GetChestOfferName()) as BuyChest;
            }
            else
            {
                var stickerTransform = StickersPanel.transform.GetChild(0);
                StickerView stickerView = stickerTransform.GetComponent<StickerView>();
                stickerView.transform.position = transform.position;
            }
        }

        /// <summary>
        /// Hides the chest panel while the window is open and adds a handler that shows it again
        /// when the window closes. The handler is added on every call.
        /// </summary>
        private void UpdateClosed(Window wind)
        {
            wind.Closing += () => { ShowChestPanel(true); };
            ShowChestPanel(false);
        }

        /// <summary>
        /// Ignored while the details panel is open or within a second of another guarded action.
        /// Without packs it opens the chest offer; with packs it opens the chest window, passes the
        /// premium flag and this window to it, logs the event and plays the chest sound.
        /// </summary>
        public void OnChestButtonClicked()
        {
            if (_isProgressDetailsOpen)
            {
                return;
            }
            if (Lock)
            {
                return;
            }

            Lock = true;

            int stickerPacksCount = AlbumState.Data.StickerPacksStack.Count;
            if (stickerPacksCount == 0)
            {
                var chest = UIController.OpenWindow(GetChestOfferName()) as BuyChest;
            }
            else
            {
                _openChestWindow = UIController.OpenWindow("OpenChestWindow") as OpenChestWindow;
                UpdateClosed(_openChestWindow);

                _openChestWindow.gameObject.SetActive(true);
                _openChestWindow.SetPremium(AlbumState.NextPackIsPremium);
                _openChestWindow.AlbumWindow = this;
                _openChestWindow.Show(false);
                StatsCollector.LogEvent("Album_chest_opened");

               Sound.ChestOpen.Play();
            }
        }

        /// <summary>
        /// A purchase only starts the one-second lock, which holds off chest, page and close clicks
        /// in that time.
        /// </summary>
        private void AddAfterPurchase(string storeId)
        {
            if (Lock)
            {
                return;
            }

            Lock = true;
        }




        /// <summary>
        /// Bypasses Lock; used by the other navigation methods, which do their own guarding.
        /// </summary>
        public void OpenPageSecondary(PageView page)
        {
            ActivateAllPages();

            _SnapScroll.GoToPage(page);
        }

        /// <summary>
        /// The public entry that is throttled by Lock.
        /// </summary>
        public void OpenPage(PageView page)
        {
            if (Lock)
            {
                return;
            }

            Lock = true;

            OpenPageSecondary(page);
        }

        /// <summary>
        /// Hides the pages window, shows it again with true, and clears the current page.
        /// </summary>
        public void CloseChapter()
        {
            _pagesWindow.Hide();
            _pagesWindow.Show(true);
            CurrentPageView = null;
        }

        public void HidePreviousPage(bool isInvercedDirection)
        {
            _pagesWindow.Hide(isInvercedDirection);
        }

        public void HideAllPages()
        {
            _pagesWindow.Hide();
            CurrentPageView = null;
        }

        /// <summary>
        /// SingleOrDefault throws when more than one page contains the slot. No scroll happens if
        /// that page is already current.
        /// </summary>
        public void OpenPageWithSlot(string slotId)
        {
            ActivateAllPages();

            PageView page = _pages.SingleOrDefault(p => p.IsContainsSlot(slotId));
            if (CurrentPageView != page)
            {
                OpenPageSecondary(page);
            }
        }

        /// <summary>
        /// Both scroll methods show every page first and then step the SnapScroll by one page.
        /// </summary>
        public void ScrollRight()
        {
            ActivateAllPages();
            _SnapScroll.ScrollByOne(true,0);
        }

        public void ScrollLeft()
        {
            ActivateAllPages();
            _SnapScroll.ScrollByOne(false, 0);
        }

        /// <summary>
        /// Throttled by Lock like the other actions, so a second close within one second is
        /// ignored.
        /// </summary>
        public override void Close()
        {
            if (Lock)
            {
                return;
            }

            Lock = true;
            OnClose();
        }

        /// <summary>
        /// Removes the purchase and details handlers added in Awake, then reloads the last location
        /// and unloads the album only after that load completes.
        /// </summary>
        private void OnClose()
        {
            PurchaseProcessor.ProductPurchased -= AddAfterPurchase;
            ProgressDetailsShow -= DisableStickers;

            UIController uiController = UIController as UIController;

            uiController.LoadLastLocation()
                .DoOnCompleted(() => { uiController.UnloadAlbum(); })
                .Subscribe();
            base.Close();
        }
    }

    /// <summary>
    /// ScrollRect whose drag moves the content by the pointer's delta on both axes and does not
    /// call the base drag handling.
    /// </summary>
    public class CustomScroll : ScrollRect
    {
        private Vector2 _dragStartPosition;

        public override void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            _dragStartPosition = eventData.position;
        }

        public override void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            // Uses the world position, so the content follows the pointer one to one in screen
            // space.
            content.position += new Vector3(eventData.delta.x, eventData.delta.y);
        }
    }
}
