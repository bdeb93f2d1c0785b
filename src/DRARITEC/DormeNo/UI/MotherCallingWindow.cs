/*
 * Window that shows the character's icon and plays its localized calling sound, then runs a timed
 * sequence. Awake schedules two timers. After timeToShowMessage seconds it fires the animator's
 * "SetWindow" trigger. After both delays it closes the window and, half a second later, opens the
 * character selection carousel and unblocks the input that SetCharacter blocked.
 */
using System;
using System.Linq;
using DarkTonic.MasterAudio;
using DRARITEC.Album;
using DRARITEC.DormeNo.Managers;
using DRARITEC.DormeNo.Model;
using DRARITEC.Model;
using DRARITEC.UI;
using UniRx;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;
using UnityUi.Localization;

namespace DRARITEC.DormeNo.UI
{
    public class MotherCallingWindow : Window
    {
        [SerializeField]
        private Image _characterUIIcon;

        [SerializeField]
        private Sprite[] _characterSprites;

        [SerializeField]
        private float timeToShowMessage = 3;

        [SerializeField]
        private float timeToShowSelectrWindow = 3;

        public override void Awake()
        {
            base.Awake();
            Observable.Timer(TimeSpan.FromSeconds(timeToShowMessage)).Subscribe(_ =>
            {
                var anim = transform.GetComponent<Animator>();
                anim.SetTrigger("SetWindow");
            }).AddTo(gameObject);

            // With the defaults of 3 + 3 the window closes at 6 s and the carousel opens at 6.5 s.
            Observable.Timer(TimeSpan.FromSeconds(timeToShowSelectrWindow + timeToShowMessage)).Subscribe(_ =>
            {
                Close();
                // Bound to UIController's gameObject, so its lifetime does not depend on this
                // window, which has just been closed.
                Observable.Timer(TimeSpan.FromSeconds(0.5)).Subscribe(_tr =>
                {
                    UIController.OpenWindow("SelectCharacterWindowCarousel");
                    UIController.BlockInput(false);
                }).AddTo(UIController.gameObject);
            }).AddTo(gameObject);
        }


        public void SetCharacter(CharacterModel character)
        {
            UIController.BlockInput(true);
            var characterName = character.CharacterType.ToString();
            // Takes the first sprite whose name contains the enum name. With no match it logs an
            // error and returns before any sound plays, and input stays blocked until the Awake
            // timers unblock it.
            var icon =
                _characterSprites.Where(sprite => sprite.name.Contains(characterName))
                    .FirstOrDefault();
            if (icon == null)
            {
                Debug.LogError("Can't find icon for char type: " + characterName);
                return;
            }
            _characterUIIcon.sprite = icon;
            // The sound name comes from a localization key. For example, type Mila gives the key
            // SND_MOTHERCALLING_MILA.
            var soundName = Localization.Get(string.Format("SND_MOTHERCALLING_{0}", character.CharacterType.ToString().ToUpper()));
            Debug.Log("Sound play = " + soundName);
            MasterAudio.PlaySound(soundName, 1f);
        }
    }
}
