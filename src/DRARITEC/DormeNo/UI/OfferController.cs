/*
 * Runs a timed discount offer on the gameplay interface, driven by the saved DiscountOfferInfo
 * state. When the gameplay interface opens, CheckCurrentDiscountOffer sorts the offer by elapsed
 * time since StartTime. It either starts it, resumes its countdown, resumes the flashing phase,
 * stops it, or tries to restart it after a cooldown. Timers scheduled through RuntimeTimer move a
 * running offer from countdown to flashing at StartTime + Life, then to stopped at StartTime +
 * Life + ExtraLife. Update redraws the countdown each frame until _endOfferProgress is set. A
 * purchase also stops the offer, and stopping records StopTime and a random cooldown in days.
 */
using System;
using System.Collections;
using DRARITEC.Generic.Attrs;
using DRARITEC.DormeNo.InAppPurchase;
using DRARITEC.Model;
using DRARITEC.TimeManagement;
using DRARITEC.UI;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using System.Collections.Generic;
using UnityUi.Localization;

namespace DRARITEC.DormeNo.UI
{
    /// <summary>
    ///     контроллер предложений цен
    /// </summary>
    public class OfferController : SceneObject
    {
        #region Fields

        /// <summary>
        /// When true, activating or resuming an offer also opens the discount window right away.
        /// </summary>
        public static bool IsShowOfferOnStart = true;

        private GameObject _discountOffer;
        private Button _discountOfferButton;
        private Text _discoutOfferTimer;

        /// <summary>
        /// Starts true in Start so Update does nothing until VisualParametersInit clears it.
        /// </summary>
        private bool _endOfferProgress; //флаг, фиксирующий окончание отсчёта времени скидки
        /// <summary>
        /// Set to StartTime plus Life seconds; the countdown text and the flash timer are both
        /// measured against it.
        /// </summary>
        private DateTime _targetOfferTime; //временная метка окончания скидки
        private DateTime _offerStartTime;

        private bool _offerActive;
        private bool _discountOfferExam;  //проверка наличия discount офера (истёк таймер или нет), необходимо для корректной работы мигания кнопки
        private bool _isFlashing; //мигает ли кнопка

        
        private MultOfferWindow _offerWin;
        


        [Dependency]
        public OfferConfig OfferConfig { get; set; }
        [Dependency]
        public IInAppPurchases InAppPurchases { get; set; }

        [Dependency]
        public GameModel GameModel { get; set; }
        [Dependency]
        public IRuntimeTimer RuntimeTimer { get; set; }
        [Dependency]
        public BaseUiController UIController { get; set; }
        [Dependency]
        public ICurrentTimeProvider CurrentTimeProvider { get; set; }
        [Dependency]
        public PurchaseProcessor PurchaseProcessor { get; set; }
        #endregion

        #region Methods

        /// <summary>
        /// Runs on every InterfaceOpened event but acts only when the opened interface carries a
        /// GameplayInterface. The offer object is then taken from the first GameplayInterface found
        /// in the scene, and the button and timer Text are looked up among its children, inactive
        /// ones included.
        /// </summary>
        public void OnInterfaceInit(Interface iface)
        {
            if (iface.GetComponent<GameplayInterface>() != null)
            {
                _discountOffer = FindObjectOfType<GameplayInterface>().DiscountOfferGo;
                _discountOfferButton = _discountOffer.GetComponentInChildren<Button>(true);
                _discoutOfferTimer = _discountOffer.GetComponentInChildren<Text>(true);

                //назначение метода на кнопку
                _discountOfferButton.onClick.AddListener(OpenDiscountOfferPage);

                // The UI references must be set before this, since every branch of the check may
                // show, flash or hide _discountOffer.
                CheckCurrentDiscountOffer();
            }
        }

        public void Start()
        {
            // Subscribing here means nothing happens until UIController raises InterfaceOpened, so
            // the offer is first evaluated when the gameplay interface opens.
            _offerActive = false;
            UIController.InterfaceOpened += OnInterfaceInit;

            _discountOfferExam = false;
            _endOfferProgress = true;

            // The handler removes itself, so only the first purchase after Start stops the offer.
            PurchaseProcessor.ProductPurchased += AfterPurchase;
        }

        public void Update()
        {
            #region DiscountOffer

            if (_endOfferProgress)
                return;

            // The remaining time is truncated to whole seconds. For example, 90.7 s left gives 90,
            // and the timer shows SecondsToString(90).
            DateTime currentTime = CurrentTimeProvider.CurrentTimeUtc;
            int discountDelta = (int) (_targetOfferTime - currentTime).TotalSeconds;

            //работает таймер
            if (!_endOfferProgress)
                _discoutOfferTimer.text = TimeToStringConverter.SecondsToString(discountDelta);

            // At zero or below, the countdown freezes on its last text; StartFlash, scheduled for
            // this moment, takes over the button.
            if (discountDelta <= 0)
                _endOfferProgress = true;

            #endregion
        }

        public void OpenPage()
        {
            GoToStore();
        }

        /// <summary>
        /// Sets the days counter to the threshold and both PlayerPrefs flags, so
        /// CheckDiscountConditions passes for any player who has not bought anything.
        /// </summary>
        public void DebugDiscountUnlock()
        {
            GameModel.GameState.DaysCounter = GameModel.GameState.DiscountOfferInfo.DaysToShow;
            PlayerPrefs.SetInt("TreeIsFallen", 1);
            PlayerPrefs.SetInt("Treasure", 1);
        }

        public void OpenDiscountOfferPage()
        {
            var discountOfferWindow = UIController.OpenWindow("DiscountOfferWindow").GetComponent<DiscountOfferWindow>();
            var discountPriceInfo = InAppPurchases.GetPriceInfoByType(InAppType.CharsDiscount);
            var initialPrice = InAppPurchases.GetPriceInfoByType(InAppType.All).Price;
            // Gives the negated percentage saved against the full product price. For example, 2.99
            // against 9.99 is 29.93 %, so 100 − 29.93 = 70.07, which rounds to 70 and is passed as
            // "-70".
            var discount = -System.Math.Round(100f - discountPriceInfo.Price / initialPrice * 100f);
            discountOfferWindow.Init(discountPriceInfo.LocalizedPrice, discount.ToString());
        }

        /// <summary>
        ///     перенаправление в магазин
        /// </summary>
        public void GoToStore()
        {
        }

        /// <summary>
        ///     выбирает рандомную иконку скидки
        /// </summary>
        private void SetRandImage()
        {
            int arrSize = OfferConfig.IMooltOffer.Icons.Length;
            int rnd = UnityEngine.Random.Range(0, arrSize);
        }

        
        private void AfterCloseOffer()
        {
            _offerWin.Closing -= AfterCloseOffer;
            _offerActive = false;
        }

        /// <summary>
        ///     активация offer (достижение достаточного кол-ва отыгранных дней и выполнение условий)
        /// </summary>
        private void ActivateDiscountOffer()
        {
            // Recording the start in the saved state lets a later session resume the same offer
            // through CheckCurrentDiscountOffer instead of starting a new one.
            GameModel.GameState.DiscountOfferInfo.StartTime = CurrentTimeProvider.CurrentTimeUtc;
            GameModel.GameState.DiscountOfferInfo.InCooldown = false;
            VisualParametersInit();
        }

        private void VisualParametersInit()
        {
            _discountOffer.SetActive(true);

            // Times are derived from the saved StartTime, not from now, so a resumed offer keeps
            // its original deadline.
            _targetOfferTime = GameModel.GameState.DiscountOfferInfo.StartTime.AddSeconds(GameModel.GameState.DiscountOfferInfo.Life);
            _offerStartTime = GameModel.GameState.DiscountOfferInfo.StartTime;

            _endOfferProgress = false;

            // Flashing begins at the offer's end, also when a saved offer resumes.
            RuntimeTimer.Invoke(StartFlash, (float)(_targetOfferTime - CurrentTimeProvider.CurrentTimeUtc).TotalSeconds);

            if (IsShowOfferOnStart)
            {
                OpenDiscountOfferPage();
            }
        }

        /// <summary>
        ///     проверка наличия текущего discounted offer
        /// </summary>
        private void CheckCurrentDiscountOffer()
        {
            // Phases by elapsed seconds e since StartTime, with Life = 3600 and ExtraLife = 600 as
            // an example. A StartTime of MinValue means the offer never started. If e ≤ 3600, the
            // countdown resumes. If 3600 < e ≤ 4200, e.g. e = 3800, flashing resumes. If e > 4200,
            // the offer stops.
            _discountOfferExam = true;

            DateTime currentTime = CurrentTimeProvider.CurrentTimeUtc;

            //проверка на кулдаун
            if (!GameModel.GameState.DiscountOfferInfo.InCooldown)
            {
                //если старт офера ни разу не определялся
                if (GameModel.GameState.DiscountOfferInfo.StartTime == DateTime.MinValue)
                {
                    CheckDiscountConditions();
                }
                else if ((currentTime - GameModel.GameState.DiscountOfferInfo.StartTime).TotalSeconds <= GameModel.GameState.DiscountOfferInfo.Life)
                {
                    // Resuming repeats the start conditions, so a player who bought something
                    // meanwhile gets no countdown.
                    CheckRunOfferConditions();
                }
                else if ((currentTime - GameModel.GameState.DiscountOfferInfo.StartTime).TotalSeconds > GameModel.GameState.DiscountOfferInfo.Life &&
                    (currentTime - GameModel.GameState.DiscountOfferInfo.StartTime).TotalSeconds <=
                    GameModel.GameState.DiscountOfferInfo.Life + GameModel.GameState.DiscountOfferInfo.ExtraLife)
                {
                    StartFlash();
                }
                else if ((currentTime - GameModel.GameState.DiscountOfferInfo.StartTime).TotalSeconds > GameModel.GameState.DiscountOfferInfo.Life &&
                    (currentTime - GameModel.GameState.DiscountOfferInfo.StartTime).TotalSeconds >
                    GameModel.GameState.DiscountOfferInfo.Life + GameModel.GameState.DiscountOfferInfo.ExtraLife)
                {
                    StopDiscountOffer();
                }
            }
            else
            {
                TryReStartDiscountOffer();
            }
        }

        /// <summary>
        ///     проверка возможности заново активировать офер по прошествии quiet цикла, выполняемая при установленном
        ///     InCooldown
        /// </summary>
        private void TryReStartDiscountOffer()
        {
            // Compares whole elapsed days, fractions included, since the last stop with the
            // cooldown drawn in StopDiscountOffer. For example, 2.5 days against a cooldown of 3
            // keeps waiting.
            DateTime currentTime = CurrentTimeProvider.CurrentTimeUtc;

            //если прошло не менее CurrentCooldown суток, считается, что кулдаун закончился и можно заново активировать офер
            double delta = (currentTime - GameModel.GameState.DiscountOfferInfo.StopTime).TotalDays;
            if (delta >= GameModel.GameState.DiscountOfferInfo.CurrentCooldown)
                CheckDiscountConditions();
        }

        /// <summary>
        ///     проверка на покупку, отыгранные дни и игровые условия (начало офера)
        /// </summary>
        private void CheckDiscountConditions()
        {
            //стартуем офер при наличии всех условий (достаточно отыгранных дней, отсутствие покупок)
            if (!InAppPurchases.IsDonatPlayer() && GameModel.GameState.DaysCounter >= GameModel.GameState.DiscountOfferInfo.DaysToShow &&
                PlayerPrefs.GetInt("TreeIsFallen") == 1 && PlayerPrefs.GetInt("Treasure") == 1)
            {
                ActivateDiscountOffer();
            }
        }

        private void CheckRunOfferConditions()
        {
            bool buy = InAppPurchases.IsDonatPlayer();

            int fall = PlayerPrefs.GetInt("TreeIsFallen");
            int exp = PlayerPrefs.GetInt("Treasure");

            // Unlike ActivateDiscountOffer, this keeps the saved StartTime and only rebuilds the
            // display and timers.
            if (!buy && fall == 1 && exp == 1 && GameModel.GameState.DaysCounter >= GameModel.GameState.DiscountOfferInfo.DaysToShow)
            {
                    VisualParametersInit();
            }
        }

        /// <summary>
        ///     регулирование непосредственно процесса мигания
        /// </summary>
        private void StartFlash()
        {
            // The flag is read by the Flashing coroutine on each pass, so clearing it in
            // StopDiscountOffer ends the loop after its current wait.
            _isFlashing = true;
            _discountOffer.SetActive(true);

            //мигание иконки
            StartCoroutine(Flashing());

            // The offer stops ExtraLife seconds (like Life, in seconds) after its end, also when
            // a saved offer resumes while flashing.
            var offer = GameModel.GameState.DiscountOfferInfo;
            // The delay is measured from now to StartTime + Life + ExtraLife. From StartFlash
            // scheduled at the offer's end, that gives ExtraLife seconds. From a resume at e =
            // 3800 with the values above, it gives 400.
            RuntimeTimer.Invoke(StopDiscountOffer, (float)(offer.StartTime.AddSeconds(offer.Life + offer.ExtraLife) - CurrentTimeProvider.CurrentTimeUtc).TotalSeconds);
        }

        /// <summary>
        ///     полное отключение discounted offer отображение
        /// </summary>
        private void StopDiscountOffer()
        {
            // The null check covers a stop reached, for example through a purchase, before any
            // gameplay interface set up _discountOffer.
            if (_discountOffer != null)
            {
                var window = _discountOffer.GetComponent<Window>();
                if (window != null)
                {
                    window.Hide();
                }
                else
                {
                    _discountOffer.SetActive(false);
                }
            }

            _isFlashing = false;

            GameModel.GameState.DiscountOfferInfo.StopTime = CurrentTimeProvider.CurrentTimeUtc;
            // Setting InCooldown routes the next CheckCurrentDiscountOffer to
            // TryReStartDiscountOffer.
            GameModel.GameState.DiscountOfferInfo.InCooldown = true;

            // With integer bounds, the +1 makes CooldownTo reachable, because Unity's integer
            // Random.Range excludes its max. For example, 2 and 5 give 2 to 5 days.
            GameModel.GameState.DiscountOfferInfo.CurrentCooldown = UnityEngine.Random.Range(GameModel.GameState.DiscountOfferInfo.CooldownFrom, GameModel.GameState.DiscountOfferInfo.CooldownTo + 1);
        }
        

        private void AfterPurchase(string storeId)
        {
            PurchaseProcessor.ProductPurchased -= AfterPurchase;
            // Any product purchase stops the offer; storeId is not examined.
            StopDiscountOffer();
        }

        /// <summary>
        ///     процесс пульсации кнопки
        /// </summary>
        /// <returns></returns>
        private IEnumerator Flashing()
        {
            while (_isFlashing)
            {
                // Toggles the timer text, not the button, every half second. One full blink takes
                // one second.
                yield return new WaitForSeconds(0.5f);
                var activeObj = _discoutOfferTimer.gameObject.activeSelf;
                _discoutOfferTimer.gameObject.SetActive(!activeObj);
            }
        }

        #endregion
    }
}
