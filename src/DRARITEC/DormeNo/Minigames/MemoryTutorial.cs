/*
 * Guides play of the memory game by highlighting one card at a time with a pulsing marker and only
 * allowing clicks on that card. PlayNextStep plays a spoken intro on the first step and picks a
 * random card. CanDo, reached through MemoryController.CanDo, then moves the marker to the clicked
 * card's partner, and after each pair it picks a new card following a one-second cooldown. After
 * three pairs, or when CompleteTutorial runs, the tutorial stops, and unless the config asks for
 * repeats a PlayerPrefs key keeps it from starting again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using DG.Tweening;
using DRARITEC.Generic.Extensions;
using UniRx;
using UnityEngine;
using UnityUi.Localization;
using Object = UnityEngine.Object;

namespace DRARITEC.DormeNo.Minigames
{
    public class MemoryTutorial : MonoBehaviour, IMinigameTutorialController
    {
        [SerializeField]
        private Transform tutorialTarget;
        [SerializeField]
        private int roundCount = 1;
        [SerializeField]
        private string tutorialSound1 = "SND_MEMORY_TUTOR_1";
        [SerializeField]
        private string tutorialSound2 = "SND_MEMORY_TUTOR_2";

        private MemoryController _controller;

        private bool _complete;
        private bool _soundComplete;
        private DG.Tweening.Tween _tween;
        private bool _repeatTutorial;
        private MiniGame _minigameType;

        /// <summary>
        /// True in repeat mode; otherwise true only while the PlayerPrefs key for this minigame
        /// type is absent.
        /// </summary>
        public bool ConfigValidate
        {
            get
            {
                if (_repeatTutorial)
                {
                    return true;
                }

                if (PlayerPrefs.HasKey(_minigameType + "TutorialComplete"))
                {
                    return false;
                }
                return true;
            }
            
        }

        public bool Active()
        {
            return ConfigValidate && !_complete;
        }

        private List<MemoryCard> cards;
        private MemoryCard currentCard;
        /// <summary>
        /// Number of pairs the tutorial walks through before it completes.
        /// </summary>
        private const int StepCount = 3;
        private int step;
        /// <summary>
        /// Set while waiting for the next card to be highlighted after a pair, so clicks are
        /// refused during that second.
        /// </summary>
        private bool coldDown;

        /// <summary>
        /// Lets any click through once the tutorial is inactive. Before that, it refuses clicks
        /// until the intro sound ends, during the cooldown, and on any card other than the
        /// highlighted one.
        /// </summary>
        public bool CanDo()
        {
            if (!Active())
            {
                return true;
            }

            if (!_soundComplete)
            {
                return false;
            }

            if (coldDown)
            {
                return false;
            }
            
            var lastCard = _controller.LastClickCard;
            if (lastCard != currentCard)
            {
                return false;
            }
            
            // cards is the controller's own list, so this also removes the card from
            // MemoryController.MemoryCards.
            cards.Remove(lastCard);

            // The marker moves to a card with the same Id; if none is left, the pair is finished.
            currentCard = cards.Where(card => card.Id == lastCard.Id).FirstOrDefault();
            if (currentCard == null)
            {
                step++;

                if (step >= StepCount)
                {
                    _complete = true;
                }
                
                if (_complete)
                {
                    ResetTarget();
                    return true;
                }
                
                if (cards.Count != 0)
                {
                    coldDown = true;
                    ResetTarget();
                    // After one second a random remaining card gets the marker and clicks are
                    // allowed again.
                    Observable.Timer(TimeSpan.FromSeconds(1)).Subscribe(_ =>
                    {
                        currentCard = cards.RandomElement();
                        SerTarget(currentCard, tutorialTarget);
                        coldDown = false;
                    });
                }
                else
                {
                    ResetTarget();
                }

                return true;
            }

            SerTarget(currentCard, tutorialTarget);

            return true;
        }

        /// <summary>
        /// Hides the marker, resets Time.timeScale to 1 and, unless in repeat mode, stores the
        /// completion key.
        /// </summary>
        public void CompleteTutorial()
        {
            ResetTarget();
            _complete = true;
            Time.timeScale = 1f;
            if (!_repeatTutorial)
            {
                PlayerPrefs.SetInt(_minigameType + "TutorialComplete", 1);
            }
        }

        public void Initialize(MinigameControllerBase controller)
        {
            // The cast throws InvalidCastException for any controller that isn't a
            // MemoryController.
            _controller = (MemoryController)controller;
            var minigameConfig = _controller.CurrentMinigameSettings;
            _repeatTutorial = minigameConfig.RepeatTutorial;
            _minigameType = minigameConfig.MiniGameType;
        }

        public void PlayNextStep()
        {
            if (!Active())
            {
                return;
            }
            
            // The intro plays only on the first step; Memory_Leo uses tutorialSound1 and every
            // other type uses tutorialSound2, each looked up through Localization.
            if (step == 0)
            {
                PlaySoundResult result = MasterAudio.PlaySound(Localization.Get(_minigameType == MiniGame.Memory_Leo
                    ? tutorialSound1
                    : tutorialSound2));
                // CanDo refuses clicks until this callback has run.
                result.ActingVariation.SoundFinished += () =>
                {
                    _soundComplete = true;
                };
            }
            
            cards = _controller.MemoryCards;
            currentCard = cards.RandomElement();
            SerTarget(currentCard, tutorialTarget);
        }

        private void ResetTarget()
        {
            tutorialTarget.gameObject.SetActive(false);
        }

        /// <summary>
        /// Reparents the marker to the card's parent to copy its anchored position in that space.
        /// It then moves the marker back to its own parent, which keeps the world position because
        /// SetParent defaults to worldPositionStays.
        /// </summary>
        private void SerTarget(MemoryCard card, Transform target)
        {
            var targetParent = target.parent;
            target.SetParent(card.transform.parent);

            var rt = target.GetComponent<RectTransform>();
            var cardRt = card.GetComponent<RectTransform>();

            rt.anchoredPosition = new Vector2(cardRt.anchoredPosition.x, cardRt.anchoredPosition.y);

            target.SetParent(targetParent);

            target.SetAsLastSibling();
            // The pulse is started only once, because SetAnimation keeps rescheduling itself.
            if (_tween == null)
            {
                SetAnimation(target, true);
            }

            target.gameObject.SetActive(true);
        }

        /// <summary>
        /// Tweens the scale between 1 and 1.3 every 0.25 seconds, flipping direction in each
        /// OnComplete so the pulse never stops.
        /// </summary>
        private void SetAnimation(Transform tutorialTarget, bool inverse)
        {
            var newValue = (inverse) ? Vector3.one : Vector3.one * 1.3f;
            _tween = tutorialTarget.DOScale(newValue, 0.25f).OnComplete(() =>
            {
                SetAnimation(tutorialTarget, !inverse);
            });
        }
    }
}
