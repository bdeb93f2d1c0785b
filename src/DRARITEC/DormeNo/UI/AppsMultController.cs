/*
 * Rotates which one of several animated buttons is shown, and stores the index of the visible
 * button in PlayerPrefs so the rotation carries over between sessions. The first enable with no
 * stored key shows button 0 and starts the countdown, and every later enable moves to the next
 * button. FixedUpdate counts _timeLost down and moves to the next button every _time seconds.
 * Regaining app focus also moves to the next button, but only when at least _secondsToChange
 * seconds have passed since Start or since the last focus-driven change. ChangeButton alone
 * chooses the next index, sets every animator's show flag and resets the countdown.
 */
using System;
using DRARITEC.Managers;
using DRARITEC.UI;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;

namespace DRARITEC.DormeNo.UI
{
    public class AppsMultController : SceneObject
    {
        private const string AppsMult = "AppsMultBtn";

        private enum AnimBool
        {
            show
        }

        public event Action TakeOffer;

        [SerializeField]
        private Animator[] _btns;
        
        [Header("Через какое время смениться кнопка (в секундах)")]
        [SerializeField]
        private float _time;

        private bool _isAgeConfirmed;
        /// <summary>
        /// Seconds left before FixedUpdate rotates. ChangeButton and the first-run branch of
        /// OnEnable reset it to _time.
        /// </summary>
        private float _timeLost;
        private string _url;
        private DateTime _lastTimeShow;
        float _secondsToChange = 300;

        [Dependency]
        public BaseUiController UIController { get; set; }

        public void Start()
        {
            _lastTimeShow = DateTime.Now;
        }

        private void OnEnable()
        {
            if (PlayerPrefs.HasKey(AppsMult))
            {
                ChangeButton();
            }
            else
            {
                _btns[0].SetBool(AnimBool.show.ToString(), true);
                PlayerPrefs.SetInt(AppsMult, 0);
                _timeLost = _time;
            }
        }

        private void OnApplicationFocus(bool focus)
        {
            if (focus)
            {
                var currTime = DateTime.Now;
                // _lastTimeShow changes only here and in Start, so rotations caused by the
                // FixedUpdate countdown do not restart this focus interval.
                if ((currTime - _lastTimeShow).TotalSeconds >= _secondsToChange)
                {
                    _lastTimeShow = currTime;
                    ChangeButton();
                }
            }
        }

        private void FixedUpdate()
        {
            _timeLost -= Time.deltaTime;
            if (_timeLost < 0)
            {
                ChangeButton();
            }
        }

        private void ChangeButton()
        {
            var curr = PlayerPrefs.GetInt(AppsMult);
            // Wraps around the button list. With 3 buttons and a stored index of 2, (2 + 1) % 3 =
            // 0 brings back the first button.
            curr = (curr + 1) % _btns.Length;
            for (int i = 0; i < _btns.Length; ++i)
            {
                _btns[i].SetBool(AnimBool.show.ToString(), i == curr);
            }
            PlayerPrefs.SetInt(AppsMult, curr);
            _timeLost = _time;
        }

        private void OpenUrl(string url)
        {
            var marketUrl = "market://details?id=" + url;
            Application.OpenURL(marketUrl);
        }
    }
}
