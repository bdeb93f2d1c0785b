/*
 * Runs a character-picker window built from a carousel of character HUD entries, a preview image
 * and four action buttons. Start wires listeners for purchases, wake-ups and HUD clicks, then
 * selects the active character's entry. Once the carousel settles, OnCharacterSelectEnd sorts the
 * character into one UIState, and UpdateUiState turns that into which button shows and which
 * sprite is previewed. Update redraws every sleep fill and the sleep countdown each frame, and
 * handles Escape. Buying opens an offer window, and choosing switches the game's character. When
 * the window is backed out of with no awake active character, Close picks a random playable
 * character or quits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DRARITEC.Generic;
using DRARITEC.Generic.Extensions;
using DRARITEC.Generic.Monads;
using DRARITEC.DormeNo.InAppPurchase;
using DRARITEC.DormeNo.Model;
using DRARITEC.DormeNo.UI.HUD;
using Sidema.CarouselPro;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace DRARITEC.DormeNo.UI
{
    public class SelectCharacterWindow : AlbumButtonHelper 
    {
        [SerializeField] private CharacterHUDInfo[] _charactersInfo;
        [SerializeField] private Button _closeButton;
        [SerializeField] private Image _selectedCharacterSprite;

        [Header("Кнопки под выбраным персонажем")]
        [SerializeField] private GameObject _buyButton;
        [SerializeField] private GameObject _confimButton;
        [SerializeField] private GameObject _collectButton;
        [SerializeField] private GameObject _sleepButton;

        [Space(5)]
        [Header("Дополнительные инструменты")]
        [SerializeField] private Carousel _carousel;
        [SerializeField] private Text _timer;

        private ConfimWindow _confimWin;
        private CharacterHUDInfo _chooseCharacter;
        /// <summary>
        /// Blocks repeated ChooseCharacter calls until the album-offer path or ChangeCharacter
        /// clears it.
        /// </summary>
        private bool _isChoosing;
        /// <summary>
        /// Set by OnSelectCharacter and RotateOnSwipe before any reclassification. BuyCharacter,
        /// ChooseCharacter and the Update timer read it.
        /// </summary>
        private CharacterModel _selectedCharacterModel;
        private GameObject _selectedCharacterGameObject;

        private enum UIState
        {
            IsActive,
            IsSleep,
            IsReadyToSelect,
            IsReadyToBuy,
            IsAlbumOffer
        }

        /// <summary>
        /// The last state applied by UpdateUiState. Update draws the countdown only while this is
        /// IsSleep.
        /// </summary>
        private UIState _currentUiState;

        private AlbumOfferWindow _albumOfferWindow;

        /// <summary>
        /// Holds the last active character if it woke while the window was open.
        /// OnCharacterSelectEnd then offers Confirm for it instead of the button-less active state.
        /// </summary>
        private CharacterModel _wokeUpWhileWindowIsOpen = null;

        /// <summary>
        /// True means Close was reached by backing out and must make sure a character is playing.
        /// CloseWindow clears it for one call, and Close sets it back at its end.
        /// </summary>
        private bool _backspace = true;

        [Dependency]
        public IInAppPurchases InAppPurchases { get; set; }

        [Dependency] public PurchaseProcessor PurchaseProcessor { private get; set; }

        /// <summary>
        /// Returns the first entry whose model equals the argument, or null when none matches.
        /// </summary>
        private CharacterHUDInfo GetHudbyModel(CharacterModel CharacterModel)
        {
            CharacterHUDInfo info = _charactersInfo.Where(_info => _info.CharacterModel.Equals(CharacterModel)).FirstOrDefault();
            return info;
        }
        /// <summary>
        /// Counts a non-Kuba character only when it is awake and purchased. Kuba counts whenever
        /// the album is filled, whether asleep or purchased. For example, a purchased but sleeping
        /// Willy is left out, while Kuba with a filled album is kept.
        /// </summary>
        private List<CharacterModel> GetAllActiveCharacters()
        {
            List<CharacterModel> characters = GameModel.GameState.Characters.FindAll(x =>
            {
                bool isPurchasedInGame = InAppPurchases.IsPurchasedCharacter(x.CharacterType);
                if (!x.IsSleeping && isPurchasedInGame && x.CharacterType != CharacterType.Kuba)
                {
                    return true;
                }
                else if (x.CharacterType == CharacterType.Kuba && AlbumState.IsFilled)
                {
                    return true;
                }
                else return false;
            });
            return characters;
        }

        /// <summary>
        /// base.Start runs first. CheckSelectedIcon then selects the active character, and
        /// CheckLock selects it again after refreshing lock icons. WokeUp handlers are removed in
        /// Close and the purchase handler in OnDestroy.
        /// </summary>
        public override void Start()
        {
            base.Start();

            if (_carousel == null)
            {
                Debug.LogError("Can't find Carousel");
            }
            CheckSelectedIcon();
            CheckCloseButton();
            CheckAlbumFilled();
            CheckLock();
            PurchaseProcessor.ProductPurchased += CheckLock;
            foreach (CharacterModel model in GameModel.GameState.Characters)
            {
                model.WokeUp += ChaOnWokeUp;
            }

            foreach (CharacterHUDInfo hudInfo in _charactersInfo)
            {
                hudInfo.OnSelectCharacter += OnSelectCharacter;
            }
        }

        /// <summary>
        /// Left and Up advance the carousel, and Right and Down move it back.
        /// </summary>
        private void RotateOnSwipe(SwipeController.SwipeDirection swipeDirection)
        {
            if (swipeDirection == SwipeController.SwipeDirection.Left)
            {
                _carousel.Next();
            }
            if (swipeDirection == SwipeController.SwipeDirection.Up)
            {
                _carousel.Next();
            }
            if (swipeDirection == SwipeController.SwipeDirection.Right)
            {
                _carousel.Previous();
            }
            if (swipeDirection == SwipeController.SwipeDirection.Down)
            {
                _carousel.Previous();
            }

            // Matches by GameObject name, so each HUD name must equal its carousel item's name.
            // Classification runs at once rather than through a SetSelection callback.
            CharacterHUDInfo hudInfo = _charactersInfo.FirstOrDefault(x => x.gameObject.name == _carousel.selectedObject.name);
            _selectedCharacterModel = hudInfo.CharacterModel;
            _selectedCharacterGameObject = hudInfo.gameObject;
            OnCharacterSelectEnd(hudInfo, _selectedCharacterModel);
        }

        /// <summary>
        /// Reacts only when the woken character is the last active one. If it is the one shown, the
        /// buttons switch straight to Confirm with the chosen sprite.
        /// </summary>
        private void ChaOnWokeUp(CharacterModel characterModel)
        {
            if (GameModel.GameState.LastActiveCharacter == characterModel.CharacterType)
            {
                _wokeUpWhileWindowIsOpen = characterModel;
                if (_selectedCharacterModel == characterModel)
                {
                    UpdateUiState(UIState.IsReadyToSelect, GetHudbyModel(characterModel).ChoosenSprite);
                }
            }
        }

        /// <summary>
        /// Visits the awake, visible, non-active entries once each in random order, one per second.
        /// Purchased entries get the "Get" trigger and the rest get "Slip". When the list runs out
        /// it starts itself again, rebuilding the list from current state.
        /// </summary>
        private IEnumerator CreateCharacterAnimation()
        {
            List<CharacterHUDInfo> characters = _charactersInfo
                .Where(_char => _char.gameObject.activeInHierarchy && !_char.CharacterModel.IsSleeping
                                                                   &&
                                                                   _char.CharacterModel != GameModel.ActiveCharacter)
                .ToList();
            while (characters.Count != 0)
            {
                CharacterHUDInfo currChar = characters.RandomElement();
                characters.Remove(currChar);
                bool purchase = InAppPurchases.IsPurchasedCharacter(currChar.CharacterModel.CharacterType);
                string trigger = purchase ? "Get" : "Slip";
                currChar.SetAnimationTrigger(trigger);
                yield return new WaitForSeconds(1f);
            }
            StartCoroutine(CreateCharacterAnimation());

        }
        /// <summary>
        /// The first matching rule wins. For example, a purchased, sleeping Kino whose album is
        /// filled for Kino fails the active test, passes the album and purchase checks, and lands
        /// in IsSleep with the troubled sprite. An unfilled album takes priority over purchase, so
        /// Kino or Kuba without it always get the album offer.
        /// </summary>
        private void OnCharacterSelectEnd(CharacterHUDInfo hudInfo, CharacterModel characterModel)
        {
            if (GameModel.ActiveCharacter == characterModel && !characterModel.IsSleeping &&
                characterModel != _wokeUpWhileWindowIsOpen)
            {
                UpdateUiState(UIState.IsActive, hudInfo.ChoosenSprite);
            }
            else if ((characterModel.CharacterType == CharacterType.Kino && !AlbumState.IsFilledForKino) ||
                     (characterModel.CharacterType == CharacterType.Kuba && !AlbumState.IsFilled))
            {
                UpdateUiState(UIState.IsAlbumOffer, hudInfo.BuddySprite);
            }
            else if (!InAppPurchases.IsPurchasedCharacter(characterModel.CharacterType))
            {
                UpdateUiState(UIState.IsReadyToBuy, hudInfo.BuddySprite);
            }
            else if (characterModel.IsSleeping)
            {
                UpdateUiState(UIState.IsSleep, hudInfo.TroubledSprite);
            }
            else
            {
                UpdateUiState(UIState.IsReadyToSelect, hudInfo.BuddySprite);
            }
        }

        /// <summary>
        /// A null entry falls back to the first HUD in the array. First throws if the array is
        /// empty.
        /// </summary>
        private void OnSelectCharacter(CharacterHUDInfo characterHud)
        {
            if (characterHud == null)
            {
                characterHud = _charactersInfo.First();
            }

            _selectedCharacterModel = characterHud.CharacterModel;
            _selectedCharacterGameObject = characterHud.gameObject;
            // The selection is stored before the carousel moves. Classification waits for the
            // callback given to SetSelection.
            _carousel.SetSelection(_carousel.IndexOf(_selectedCharacterGameObject), () =>
            {
                OnCharacterSelectEnd(characterHud, _selectedCharacterModel);
            });
        }

        /// <summary>
        /// With no active character nothing is selected here. The selection is then left to
        /// CheckLock.
        /// </summary>
        private void CheckSelectedIcon()
        {
            var acticeCharacter = GameModel.ActiveCharacter;
            if (acticeCharacter == null)
            {
                return;
            }

            CharacterHUDInfo activeCharacterHud = GetHudbyModel(acticeCharacter);

            if (!acticeCharacter.IsSleeping)
            {
                foreach (var characterHud in _charactersInfo)
                {
                    bool active = characterHud.Equals(activeCharacterHud);
                }
            }

            OnSelectCharacter(activeCharacterHud);
        }

        /// <summary>
        /// Each state shows at most one of the four buttons, and IsActive shows none. The sprite is
        /// assigned whatever the state.
        /// </summary>
        private void UpdateUiState(UIState uiState, Sprite characterStateSprite)
        {
            switch (uiState)
            {
                case UIState.IsActive:
                    _buyButton.SetActive(false);
                    _confimButton.SetActive(false);
                    _collectButton.SetActive(false);
                    _sleepButton.SetActive(false);

                    _currentUiState = UIState.IsActive;
                    break;

                case UIState.IsSleep:
                    _buyButton.SetActive(false);
                    _confimButton.SetActive(false);
                    _collectButton.SetActive(false);
                    _sleepButton.SetActive(true);

                    _currentUiState = UIState.IsSleep;
                    break;

                case UIState.IsReadyToBuy:
                    _buyButton.SetActive(true);
                    _confimButton.SetActive(false);
                    _collectButton.SetActive(false);
                    _sleepButton.SetActive(false);

                    _currentUiState = UIState.IsReadyToBuy;
                    break;

                case UIState.IsReadyToSelect:
                    _buyButton.SetActive(false);
                    _confimButton.SetActive(true);
                    _collectButton.SetActive(false);
                    _sleepButton.SetActive(false);

                    _currentUiState = UIState.IsReadyToSelect;
                    break;

                case UIState.IsAlbumOffer:
                    _buyButton.SetActive(false);
                    _confimButton.SetActive(false);
                    _collectButton.SetActive(true);
                    _sleepButton.SetActive(false);

                    _currentUiState = UIState.IsAlbumOffer;
                    break;
            }

            _selectedCharacterSprite.sprite = characterStateSprite;

        }

        private void AnimateCharacterIcon(Sprite newIcon)
        {

        }

        /// <summary>
        /// The close button shows only while an active character exists and is awake. This keeps
        /// the window open until a playable character is chosen.
        /// </summary>
        private void CheckCloseButton()
        {
            if (GameModel.ActiveCharacter != null)
            {
                if (GameModel.ActiveCharacter.IsSleeping)
                {
                    _closeButton.gameObject.SetActive(false);
                }
                else
                {
                    _closeButton.gameObject.SetActive(true);
                }
            }
            else
            {
                _closeButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Runs every frame, so lock state, fills and the timer follow model changes without
        /// events.
        /// </summary>
        public void Update()
        {
            foreach (var characterModel in GameModel.GameState.Characters)
            {
                CharacterPanelHelper.ChangeCharacterState(characterModel.IsSleeping, characterModel.CharacterType,
                        _charactersInfo.ToList());

                var characterInfo = _charactersInfo.FirstOrDefault(x => x.CharacterType == characterModel.CharacterType);

                if (characterInfo != null)
                {
                    if (characterInfo.SleepCharacterFill != null)
                    {
                        // Energy 0.25 gives a fill of 0.75: the fill shows how much sleep is left.
                        characterInfo.SleepCharacterFill.fillAmount = 1 - characterModel.Energy.Amount;
                    }
                }
            }

            // Only a selected character that is still sleeping and shown in the sleep state drives
            // the timer.
            if (_selectedCharacterModel != null && _currentUiState == UIState.IsSleep && _selectedCharacterModel.IsSleeping)
            {
                //Calculate time to fill sleeping character progress bar
                float timeToRecover = _selectedCharacterModel.Energy.TimeToFullRecover -
                                    (_selectedCharacterModel.Energy.TimeToFullRecover *
                                     _selectedCharacterModel.Energy.Amount);
                // Remaining time is TimeToFullRecover × (1 − Amount). For example, 3600 with
                // Amount 0.5 gives 1800 seconds, shown as 00:30:00.
                TimeSpan t = TimeSpan.FromSeconds(timeToRecover);
                string answer = string.Format("{0:00}:{1:00}:{2:00}", t.Hours, t.Minutes, t.Seconds);

                _timer.text = answer;
            }

            //ESCAPE закрывает только окно выбора персонажа
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                //Выходит из приложения только есть нет активного персонажа
                if (GameModel.GameState.Characters.All(ch => ch.IsSleeping) || GameModel.GameState.Characters.All(ch => !ch.IsActive))
                {
                    // Quits when every character sleeps or none is active. Otherwise Close runs
                    // with _backspace still true.
                    Application.Quit();
                }
                else
                {
                    //в противном случае просто закрывает окно
                    Close();
                }
            }
        }

        /// <summary>
        /// Martik and Willy have their own offer windows, and every other character uses the
        /// generic one.
        /// </summary>
        public void BuyCharacter()
        {
            CharacterHUDInfo characterInfo = _charactersInfo.Where(_info => _info.CharacterType == _selectedCharacterModel.CharacterType).FirstOrDefault();
            // True when every purchased character is asleep, which includes the case where none is
            // purchased. It picks which FromInAppChar source the offer window is given.
            bool anyPurchased = GameModel.GameState.Characters.Where(x => InAppPurchases.IsPurchasedCharacter(x.CharacterType)).All(x => x.IsSleeping);
            if (characterInfo == null)
            {
                Debug.LogError("Can't find character info!");
                return;
            }

            if (characterInfo.CharacterType == CharacterType.Martik)
            {
                // Hides the base class's _appearingPart while the offer is open. The Closing
                // handler restores its alpha to 1.
                if (_appearingPart != null)
                {
                    _appearingPart.GetComponent<CanvasGroup>().alpha = 0;
                }

                BuyCharacter win = UIController.OpenWindow("MartikOfferWindow").GetComponent<BuyCharacter>();
                win.Closing += () =>
                {
                    _appearingPart.GetComponent<CanvasGroup>().alpha = 1;
                };
                win.Init(characterInfo.CharacterType, anyPurchased
                    ? FromInAppChar.FromCharacterSelectionWhenAnyCharPurchased
                    : FromInAppChar.FromCharacterSelection);
            }
            else if (characterInfo.CharacterType == CharacterType.Willy)
            {
                if (_appearingPart != null)
                {
                    _appearingPart.GetComponent<CanvasGroup>().alpha = 0;
                }
                BuyCharacter win = UIController.OpenWindow("WillyOfferWindow").GetComponent<BuyCharacter>();
                win.Closing += () =>
                {
                    _appearingPart.GetComponent<CanvasGroup>().alpha = 1;
                };
                win.Init(characterInfo.CharacterType, anyPurchased
                    ? FromInAppChar.FromCharacterSelectionWhenAnyCharPurchased
                    : FromInAppChar.FromCharacterSelection);
            }
            else
            {
                BuyCharacter win = UIController.OpenWindow("BuyMeWindow").GetComponent<BuyCharacter>();
                win.Init(characterInfo.CharacterType, anyPurchased
                    ? FromInAppChar.FromCharacterSelectionWhenAnyCharPurchased
                    : FromInAppChar.FromCharacterSelection);
            }
        }

        /// <summary>
        /// Kino without a Kino-filled album, or Kuba without a filled album, opens the album offer
        /// instead of switching. Every other case goes to ChangeCharacter.
        /// </summary>
        public void ChooseCharacter()
        {
            if(_isChoosing)
            {
                return;
            }
            _isChoosing = true;
            CharacterHUDInfo characterInfo = _charactersInfo.Where(_info => _info.CharacterType == _selectedCharacterModel.CharacterType).FirstOrDefault();
            if (characterInfo == null)
            {
                Debug.LogError("[SelectCharacterWindow] characterInfo is null");
            }
            if ((characterInfo.CharacterType == CharacterType.Kino ||
                 characterInfo.CharacterType == CharacterType.Kuba))
            {
                if (characterInfo.CharacterType == CharacterType.Kino && !AlbumState.IsFilledForKino ||
                    characterInfo.CharacterType == CharacterType.Kuba && !AlbumState.IsFilled)
                {
                    Debug.Log("[SelectCharacterWindow] album offer");
                    // Cleared here because no character change follows on this path.
                    _isChoosing = false;
                    IAPLoggingHelper.AlbumWhereOpened = IAPLogVals.char_select;
                    IAPLoggingHelper.LogIAPEvent(IAPGroups.IAP, IAPLogKeys.album_show, IAPLoggingHelper.AlbumWhereOpened);
                    _albumOfferWindow = UIController.OpenWindow("AlbumOfferWindow").GetComponent<AlbumOfferWindow>();
                    // The picker closes, without the random fallback, once the album is opened
                    // from the offer.
                    _albumOfferWindow.OnAlbumOpened += CloseWindow;
                }
                else
                {
                    ChangeCharacter(characterInfo);
                }
            }
            else
            {
                ChangeCharacter(characterInfo);
            }
        }

        /// <summary>
        /// Notifies the game model before changing the character. It then closes with _backspace
        /// false, so Close does not pick another character.
        /// </summary>
        private void ChangeCharacter(CharacterHUDInfo characterHudInfo)
        {
            _isChoosing = false;
            GameModel.OnCharacterChanging(characterHudInfo.CharacterType);
            GameModel.ChangeCharacter(characterHudInfo.CharacterType);
            CloseWindow();
        }

        /// <summary>
        /// Closes through CloseWindow so that opening the album skips the back-out fallback.
        /// </summary>
        public override void OpenAlbum()
        {
            base.OpenAlbum();
            CloseWindow();
        }

        private void CloseWindow()
        {
            _backspace = false;
            Close();
        }

        /// <summary>
        /// Unsubscribes from WokeUp first, whichever path follows.
        /// </summary>
        public override void Close()
        {

            //открепление событий
            foreach (CharacterModel model in GameModel.GameState.Characters)
            {
                model.WokeUp -= ChaOnWokeUp;
            }
            if (_backspace)
            {
                // This check ignores purchase state, while GetAllActiveCharacters requires it. For
                // example, if the only awake character is unpurchased, this passes but models is
                // empty. Without an awake active character the app then quits.
                if (GameModel.GameState.Characters.Any(x =>
                {
                    if (!x.IsSleeping && x.CharacterType != CharacterType.Kuba)
                    {
                        return true;
                    }
                    else if (x.CharacterType == CharacterType.Kuba && AlbumState.IsFilled)
                    {
                        return true;
                    }
                    else return false;
                }))
                {
                    List<CharacterModel> models = GetAllActiveCharacters();

                    // An awake active character means plain closing is enough.
                    if (GameModel.ActiveCharacter != null && !GameModel.ActiveCharacter.IsSleeping)
                    {
                        base.Close();
                    }
                    else if (models.Count > 0)
                    {
                        // Random.Range with int bounds excludes the maximum, so the index runs
                        // from 0 to Count − 1.
                        var selectChar = models[Random.Range(0, models.Count)];
                        _chooseCharacter = _charactersInfo.First(c => c.CharacterType == selectChar.CharacterType);
                        GameModel.OnCharacterChanging(_chooseCharacter.CharacterType);
                        GameModel.ChangeCharacter(_chooseCharacter.CharacterType);
                        _isChoosing = true;
                        base.Close();
                    }
                    else
                    {
                        Application.Quit();
                    }
                }
                else
                {
                    Application.Quit();
                }
            }
            else
            {
                base.Close();
            }

            // Restored so the next Close defaults to back-out handling.
            _backspace = true;
        }

        /// <summary>
        /// Kuba's lock follows the full album and Kino's follows its own album condition. If either
        /// entry is missing, the method logs and returns without changing locks.
        /// </summary>
        private void CheckAlbumFilled()
        {
            CharacterHUDInfo kuba = _charactersInfo.FirstOrDefault(x => x.CharacterType == CharacterType.Kuba);
            CharacterHUDInfo kino = _charactersInfo.FirstOrDefault(x => x.CharacterType == CharacterType.Kino);
            if (kino == null || kuba == null)
            {
                Debug.LogError("[SelectCharacterWindow] Can't find Kino or Kuba CharacterInfos");
                return;
            }

            kuba.LockIcon.SetActive(!AlbumState.IsFilled);
            kino.LockIcon.SetActive(!AlbumState.IsFilledForKino);
        }

        /// <summary>
        /// The storeId parameter lets this method handle ProductPurchased, and its value is not
        /// read. Kino and Kuba are skipped because their locks depend on the album.
        /// </summary>
        private void CheckLock(string storeId = null)
        {
            _charactersInfo
                .Where(x => x.CharacterType != CharacterType.Kino && x.CharacterType != CharacterType.Kuba).ForEach(character =>
                {
                    bool purchased = InAppPurchases.IsPurchasedCharacter(character.CharacterType);
                    character.LockIcon.SetActive(!purchased);
                });
            // Reselecting refreshes the buttons after a purchase. When nothing is selected yet,
            // GetHudbyModel returns null and OnSelectCharacter falls back to the first entry.
            OnSelectCharacter(GetHudbyModel(_selectedCharacterModel));
            // Starts the CheckAlbumButton coroutine from the base class.
            StartCoroutine(CheckAlbumButton());
        }

        private void OnDestroy()
        {
            // Also stops the looping character animation if it was started.
            StopAllCoroutines();
            PurchaseProcessor.ProductPurchased -= CheckLock;
            if (_albumOfferWindow != null)
            {
                _albumOfferWindow.OnAlbumOpened -= CloseWindow;
            }
        }
    }
}
