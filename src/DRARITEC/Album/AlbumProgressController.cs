/*
 * Shows album sticker progress as a chain of five prize stages in two forms. The collapsed form
 * has one main slider and a stack of prize objects shown or hidden through their CanvasGroup. The
 * expanded form has one slider plus an active and an inactive prize object per stage. Awake builds
 * the stage table, draws the collapsed form, starts the stack animation coroutine and subscribes
 * to the AlbumWindow events that trigger redraws, each of which reads the count from AlbumState.
 * While the album shows a prize, redraws are skipped. The coroutine plays a Kino or Kuba animation
 * on the stack, and the Start leave-handlers restore the stage prize and restart the coroutine, so
 * the animation loops.
 */
using DRARITEC.Animation.DOTweenAnimation;
using DRARITEC.DormeNo.UI;
using DRARITEC.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityDI.SceneObjectBinding;
using UnityDI;
using DRARITEC.Animation;
using UnityEngine.UI;
using UnityEngine.Events;
using DRARITEC.DormeNo;
using DRARITEC.DormeNo.View;

namespace DRARITEC.Album
{
    public class AlbumProgressController : SceneObject
    {
        [SerializeField]
        private Text _stickedCount;
        [Space(5f)]
        [Header("Кино и Куба")]
        [SerializeField]
        private Text _stickersToNextChar;
        [SerializeField]
        private GameObject _kino;
        [SerializeField]
        private GameObject _kuba;
        [Space(5f)]
        [Header("Слайдеры")]
        [Tooltip("Слайдер в неразвернутом состоянии")]
        [SerializeField]
        private Slider _mainSlider;
        [Tooltip("Слайдеры в развернутом состоянии")]
        [Space(2f)]
        [SerializeField]
        private Slider[] _additionalSliders;
        [Space(5f)]
        [Header("Анимация стека")]
        [SerializeField]
        private Animator _stackAnimator;
        [Space(5f)]
        [Header("Стэк призов (неразвернутое состояние)")]
        [SerializeField]
        private GameObject[] _stackPrizes;
        [Header("Стэк в развернутом состоянии")]
        [Space(2f)]
        [SerializeField]
        private GameObject[] _activePrizes;
        [Space(2f)]
        [SerializeField]
        private GameObject[] _nonActivePrizes;

        private PrizeStage[] _prizeStages;

        private BaseAnimationController _animationController;

        private bool _isAlbumShowPrize;

        private int _prizeStage;
        private int _currentStickedStickers;
        private bool _isStackFirstStart = true;
        private string _stickersToNextCharTemplate;

        [Dependency]
        public AlbumState AlbumState { get; set; }

        public override void Awake()
        {
            base.Awake();
            this._isStackFirstStart = true;
            // Each stage covers an inclusive sticker range, and its slider maximum equals the
            // range width: 1–30 and 31–60 span 30, 61–80 and 81–100 span 20, 101–114 spans 14.
            this._prizeStages = new PrizeStage[]
            {
                new PrizeStage
                {
                    MaxSliderValue = 30,
                    MaxStickerCount = 30,
                    MinStickerCount = 1
                },
                new PrizeStage
                {
                    MaxSliderValue = 30,
                    MaxStickerCount = 60,
                    MinStickerCount = 31
                },
                new PrizeStage
                {
                    MaxSliderValue = 20,
                    MaxStickerCount = 80,
                    MinStickerCount = 61
                },
                new PrizeStage
                {
                    MaxSliderValue = 20,
                    MaxStickerCount = 100,
                    MinStickerCount = 81
                },
                new PrizeStage
                {
                    MaxSliderValue = 14,
                    MaxStickerCount = 114,
                    MinStickerCount = 101
                }
            };

            // This first draw sets _currentStickedStickers, which the coroutine started next reads
            // when it picks an animation.
            this.SetPrizes(false);

            StartCoroutine(this.EnableStackAnimation());


            var albumComponent = gameObject.GetComponent<AlbumWindow>();
            if (albumComponent == null)
            {
                Debug.LogError("Can't find AlbumWindow Script", gameObject);
            }

            // The animation controller sits on the stack animator's object; Start needs it to
            // register the leave handlers.
            this._animationController = this._stackAnimator.gameObject.GetComponent<BaseAnimationController>();

            albumComponent.GetPrize += this.AlbumShowPrize;
            albumComponent.ProgressDetailsShow += SetPrizes;
            // A sticker count change always redraws the collapsed form, whatever form is currently
            // shown.
            albumComponent.StikedStickersCountChanged += () => { SetPrizes(false); };
        }

        private void Start()
        {
            // When the Kino show state ends, slot 1 (the animated Kino prize) is hidden, the
            // current stage's prize is shown again and the next animation is scheduled.
            this._animationController.Handler.AddLeaveHandler("Base Layer.StackCharactersKinoShow", () =>
            {
                this.SetStackPrizeVisibility(this._stackPrizes[1], false);
                this.SetStackPrizeVisibility(this._stackPrizes[this.GetPrizeStage(this._currentStickedStickers)], true);
                StartCoroutine(this.EnableStackAnimation());
            });

            // Same loop for Kuba, whose animated prize lives in slot 4.
            this._animationController.Handler.AddLeaveHandler("Base Layer.StackCharactersKubaShow", () =>
            {
                this.SetStackPrizeVisibility(this._stackPrizes[4], false);
                this.SetStackPrizeVisibility(this._stackPrizes[this.GetPrizeStage(this._currentStickedStickers)], true);
                StartCoroutine(this.EnableStackAnimation());
            });
        }

        /// <summary>
        /// Closing a prize view redraws the collapsed form, catching up on count changes that
        /// SetPrizes skipped while the prize was shown.
        /// </summary>
        private void AlbumShowPrize(bool isShow)
        {
            this._isAlbumShowPrize = isShow;
            if (!isShow)
            {
                SetPrizes(false);
            }
        }

        private void SetPrizes(bool isOpen)
        {
            if (this._isAlbumShowPrize)
            {
                return;
            }

            // The count is cached here; the animation coroutine and the leave handlers use this
            // cached value.
            this._currentStickedStickers = this.AlbumState.StikerCount;


            // активация/деактивация призов
            _stickedCount.text = _currentStickedStickers.ToString();
            if (isOpen)
            {
                // развернутая цепочка призов
                for (var i = 0; i < this._additionalSliders.Length; ++i)
                {
                    _nonActivePrizes[i].SetActive(true);
                    _activePrizes[i].SetActive(false);
                    this._additionalSliders[i].value = 0;
                }

                // скрытие двух персонажей и подбор описания
                if (_stickersToNextCharTemplate == null)
                {
                    _stickersToNextCharTemplate = _stickersToNextChar.text;
                }

                // With 0–59 stickers, Kino is shown with the remaining count from
                // StickersToGetKino; any other count shows Kuba with the fixed value 114.
                if (IsKinoOrKuba())
                {
                    // The placeholder is replaced in a copy of the original text, so every call
                    // finds "{0}" again.
                    _stickersToNextChar.text = _stickersToNextCharTemplate.Replace("{0}", AlbumState.StickersToGetKino.ToString());
                    _kino.SetActive(true);
                    _kuba.SetActive(false);
                }
                else
                {
                    _stickersToNextChar.text = _stickersToNextCharTemplate.Replace("{0}", 114.ToString());
                    _kino.SetActive(false);
                    _kuba.SetActive(true);
                }
            }
            else
            {
                // неразвернутая цепочка призов
                foreach (var prize in this._stackPrizes)
                {
                    this.SetStackPrizeVisibility(prize, false);
                }

                _mainSlider.value = 0;
            }

            // вызов перебора гифтов
            this.SetPrizes(isOpen, this._currentStickedStickers, GetPrizeStage(this._currentStickedStickers));
        }

        private bool IsKinoOrKuba()
        {
            if (this._currentStickedStickers <= 59 && this._currentStickedStickers >= 0) // 59 и меньше
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 0–29 selects Kino, 30–99 selects Kuba, and everything else, including negative counts,
        /// selects Leo. The coroutine plays no animation for Leo.
        /// </summary>
        private CharacterType IsKinoOrKubaAnimatedPrize()
        {
            if (this._currentStickedStickers <= 29 && this._currentStickedStickers >= 0) // 29 и меньше
            {
                return CharacterType.Kino;
            }
            else if (this._currentStickedStickers <= 99
                     && this._currentStickedStickers >= 30) // от 30 до 99
            {
                return CharacterType.Kuba;
            }
            else // 100 и больше
            {
                return CharacterType.Leo;
            }
        }

        private IEnumerator EnableStackAnimation()
        {
            // While a prize is shown, this only delays the rest of the coroutine by one frame; it
            // does not stop it.
            if (this._isAlbumShowPrize)
            {
                yield return null;
            }

            // At 100 or more stickers, no animation plays, so no leave handler fires to restart
            // the coroutine and the loop ends.
            if(this._currentStickedStickers >= 100)
            {
                yield break;
            }

            yield return new WaitForEndOfFrame();

            // The first run waits 2 seconds and later runs wait 5. Real time is used, so the delay
            // ignores Time.timeScale.
            if (this._isStackFirstStart)
            {
                yield return new WaitForSecondsRealtime(2f);
                this._isStackFirstStart = false;
            }
            else
            {
                yield return new WaitForSecondsRealtime(5f);
            }

            var curentAnimatedCharPrize = this.IsKinoOrKubaAnimatedPrize();

            // выключаем все
            foreach (var prize in this._stackPrizes)
            {
                this.SetStackPrizeVisibility(prize, false);
            }

            // включаем актуальный анимированный приз
            if (curentAnimatedCharPrize == CharacterType.Kino)
            {
                this.SetStackPrizeVisibility(this._stackPrizes[1], true);
                this._stackAnimator.SetTrigger("Kino");
            }

            if (curentAnimatedCharPrize == CharacterType.Kuba)
            {
                this.SetStackPrizeVisibility(this._stackPrizes[4], true);
                this._stackAnimator.SetTrigger("Kuba");
            }
        }

        /// <summary>
        /// The checks run in order, so the first match wins. For example, 0 or a negative count
        /// gives 0, 80 gives 2, 100 gives 4 and 115 gives -1.
        /// </summary>
        private int GetPrizeStage(int stickerCount)
        {
            // 1 приз (кино приз)
            if (stickerCount <= 30)
            {
                return 0;
            }

            // 2 приз (куба приз)
            if (stickerCount <= 60 && stickerCount >= 31)
            {
                return 1;
            }

            // 3 приз
            if (stickerCount <= 80 && stickerCount >= 61)
            {
                return 2;
            }

            // 4 приз
            if (stickerCount <= 99 && stickerCount >= 80)
            {
                return 3;
            }

            // 5 приз
            if (stickerCount <= 114 && stickerCount >= 100)
            {
                return 4;
            }
            return -1;
        }

        /// <summary>
        /// Each stack prize must carry a CanvasGroup. Hiding sets alpha to 0 and blocks input while
        /// the object stays active, so its animations keep their state.
        /// </summary>
        private void SetStackPrizeVisibility(GameObject stackPrize, bool isVisible)
        {
            var canvasGroup = stackPrize.GetComponent<CanvasGroup>();
            canvasGroup.alpha = isVisible ? 1 : 0;
            canvasGroup.interactable = isVisible;
            canvasGroup.blocksRaycasts = isVisible;
        }

        /// <summary>
        /// Draws one stage, and in the expanded form first recurses through the earlier stages at
        /// their maximum. For example, with 45 stickers and isOpen true: stage 1 recurses with 30
        /// into stage 0, which fills slider 0 at 30 of 30 and marks prize 0 active. Stage 1 then
        /// sets slider 1 to 45 − 30 = 15 of 30.
        /// </summary>
        private void SetPrizes(bool isOpen, int currentStickerCount, int prizeStage)
        {
            // A count outside every stage (above 114) draws nothing.
            if (prizeStage == -1)
            {
                return;
            }

            if (prizeStage > 0)
            {
                this.SetStackPrizeVisibility(this._stackPrizes[0], false);
            }

            // In the collapsed form, the previous stage's stack prize is hidden so that only the
            // current stage remains.
            if (!isOpen && prizeStage > 0)
            {
                this.SetStackPrizeVisibility(this._stackPrizes[prizeStage - 1], false);
            }

            if (isOpen)
            {
                if (prizeStage > 0)
                {
                    this.SetPrizes(true, this._prizeStages[prizeStage - 1].MaxStickerCount, prizeStage - 1);
                }

                this._additionalSliders[prizeStage].maxValue = this._prizeStages[prizeStage].MaxSliderValue;
                this._additionalSliders[prizeStage].value = currentStickerCount - (this._prizeStages[prizeStage].MinStickerCount - 1);

                // The prize is marked active only when the count equals the stage maximum exactly;
                // recursive calls pass that maximum, so every earlier stage qualifies.
                if (currentStickerCount == this._prizeStages[prizeStage].MaxStickerCount)
                {
                    this._activePrizes[prizeStage].SetActive(true);
                }
            }
            else
            {
                this._mainSlider.maxValue = this._prizeStages[prizeStage].MaxSliderValue;
                // The slider shows progress inside the stage. For example, 70 stickers is stage 2:
                // 70 − (61 − 1) = 10 of 20.
                this._mainSlider.value = currentStickerCount - (this._prizeStages[prizeStage].MinStickerCount - 1);

                this.SetStackPrizeVisibility(this._stackPrizes[prizeStage], true);

                // At a stage's exact maximum, except in the last stage, the collapsed form moves
                // on to the next prize with an empty slider. For example, 30 stickers empties the
                // slider and shows stack prize 1 instead of 0.
                if (currentStickerCount == this._prizeStages[prizeStage].MaxStickerCount && prizeStage != this._stackPrizes.Length-1)
                {
                    this._mainSlider.value = 0;
                    this.SetStackPrizeVisibility(this._stackPrizes[prizeStage], false);
                    this.SetStackPrizeVisibility(this._stackPrizes[prizeStage + 1], true);
                    if (prizeStage == 0) // последний первый приз убираем
                    {
                        this.SetStackPrizeVisibility(this._stackPrizes[prizeStage], false);
                    }
                }
            }
        }

        /// <summary>
        /// Stage ranges are inclusive at both ends; MaxSliderValue is the number of stickers within
        /// the stage.
        /// </summary>
        internal struct PrizeStage
        {
            public int MaxStickerCount;
            public int MinStickerCount;
            public int MaxSliderValue;
        }
    }
}
