/*
 * Shows a reward, blocks the active character while the window is open, and closes the window on a
 * timer. Once the reward content appears as a child, a timer of 2 seconds for premium rewards, or
 * 3 otherwise, calls Autoscore, which sets the reward animator's close flag. The content's proxy
 * then reports the end of the animation, and that calls Close. Loading a minigame closes the
 * window at once.
 */
using System;
using System.Collections;
using UniRx;
using UnityEngine;

namespace DRARITEC.UI
{
    public class RewardWindow : CustomContentWindow
    {
        /// <summary>
        /// Seconds before an ordinary reward closes itself.
        /// </summary>
        private const float TimeForCloseEasy = 3;

        private RewardContentAnimationProxy _animationProxy;
        private RewardController _rewardController;

        private Animator _currentAnimator;
        private Animator _rewardAnimator;

        public bool IsPremiumReward;

        private IDisposable _closeTimer;

        public override void Open()
        {
            base.Open();

            BlockActiveCharacterMovements();
        }

        public override void Start()
        {
            base.Start();

            StartCoroutine(WaitRewardContent());

            UIController.MinigameLoaded += UIController_MinigameLoaded;
        }

        private void UIController_MinigameLoaded()
        {
            UIController.MinigameLoaded -= UIController_MinigameLoaded;
            Close();
        }

        private IEnumerator WaitRewardContent()
        {
            // The children are searched at the end of each frame until a proxy exists. The
            // controller found in the same pass may still be null.
            while (_animationProxy == null)
            {
                yield return new WaitForEndOfFrame();

                _animationProxy = transform.GetComponentInChildren<RewardContentAnimationProxy>();
                _rewardController = transform.GetComponentInChildren<RewardController>();
            }

            _animationProxy.OnCompleteAnimation += Close;

            _currentAnimator = GetComponent<Animator>();
            _rewardAnimator = _animationProxy.GetComponent<Animator>();

            // Premium rewards turn on their premium objects and close after 2 seconds instead of
            // TimeForCloseEasy.
            if (IsPremiumReward)
            {
                if (_rewardController != null)
                {
                    _rewardController.SetRewardPremium();
                }
                _closeTimer = UniRx.Observable.Timer(TimeSpan.FromSeconds(2)).Subscribe(_ => Autoscore()).AddTo(gameObject);
            }
            else
            {
                _closeTimer = UniRx.Observable.Timer(TimeSpan.FromSeconds(TimeForCloseEasy)).Subscribe(_ => Autoscore()).AddTo(gameObject);
            }

        }

        /// <summary>
        /// Disposing the timer stops a pending one when Autoscore is called directly, so the timer
        /// cannot call it a second time.
        /// </summary>
        public void Autoscore()
        {
            if (_closeTimer != null)
            {
                _closeTimer.Dispose();
            }
            _rewardAnimator.SetBool("close", true);
        }

        public override void Close()
        {
            // Unhooks the minigame handler in case Close comes from the animation proxy, sets the
            // window animator's close flag when an animator exists, and releases character
            // movement.
            UIController.MinigameLoaded -= UIController_MinigameLoaded;
            if (_currentAnimator != null)
            {
                _currentAnimator.SetBool("close", true);
            }
            UnblockActiveCharacterMovements();

            base.Close();
        }
    }
}
