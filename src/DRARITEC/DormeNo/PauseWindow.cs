/*
 * Pause screen for a minigame. Init shows the minigame's character images and stops game time by
 * setting Time.timeScale to 0. Play starts the window's closing animation. When that animation's
 * event fires, CustomClose raises OnConfim and opens a "FinalCount" window, and when that window's
 * animator event fires, CloseEnd restores time and closes both windows. The play flag stops
 * repeated presses from subscribing twice until the sequence finishes.
 */
using System;
using System.Linq;
using DarkTonic.MasterAudio;
using DRARITEC.Audio;
using DRARITEC.DormeNo.Minigames;
using DRARITEC.UI;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.DormeNo
{
    public class PauseWindow : Window
    {
        public event Action OnConfim;

        [Dependency]
        public BaseMinigameConfig BaseMinigameConfig { get; set; }

        [SerializeField]
        private Image _characterNeutral;
        [SerializeField]
        private Animator _animator;
        [SerializeField]
        private Image _characterHappy;

        private Window _counterWin;
        private Animator _counter;

        private bool _isPlayButtonPressed;

        public void Init(MiniGame minigameType)
        {
            var miniGame = BaseMinigameConfig.MinigameList.FirstOrDefault(x => x.MiniGameType == minigameType);
            _characterNeutral.sprite = miniGame.StartBriefNeutralCharacterImg;
            _characterHappy.sprite = miniGame.StartBriefCharacterImg;

            Time.timeScale = 0;
        }

        public void Play()
        {
            if (!_isPlayButtonPressed)
            {
                _animator.SetBool("Play", true);
                // Removing a new delegate in CustomClose works because delegates compare equal by
                // target and method.
                _animator.GetBehaviour<MechanimAnimationEvent>().AnimationEventFrameReached +=
                    new Action<Animator>(CustomClose);
                _isPlayButtonPressed = true;
            }
        }

        public void CustomClose(Animator anim)
        {
            _animator.GetBehaviour<MechanimAnimationEvent>().AnimationEventFrameReached -=
                    new Action<Animator>(CustomClose);
           
            if (OnConfim != null)
            {
                OnConfim();
            }

            _counterWin = UIController.OpenWindow("FinalCount");
            if (_counterWin != null)
            {
                // The countdown's Animator is looked up in the children of the opened window.
                _counter = _counterWin.GetComponentInChildren<Animator>();
            }

            _counter.GetBehaviour<MechanimAnimationEvent>().AnimationEventFrameReached +=
                new Action<Animator>(CloseEnd);
        }

        public void CloseEnd(Animator anim)
        {
            _counter.GetBehaviour <MechanimAnimationEvent>().AnimationEventFrameReached -=
                    new Action<Animator>(CloseEnd);

            // Time is restored only after the countdown ends, so the game stays frozen through it.
            Time.timeScale = 1f;
            _counterWin.Close();
            _isPlayButtonPressed = false;
            Close();
        }
    }
}
