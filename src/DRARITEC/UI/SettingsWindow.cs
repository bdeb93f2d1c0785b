/*
 * A settings window that mirrors the music and sound toggles into AudioSettings, shows the build
 * version read from a Version text resource, opens the privacy policy and a support mail link, and
 * restores purchases. Restore opens a loading circle, listens for the IAP manager's success and
 * failure events and shows an alert with the result. Each outcome path unsubscribes both handlers.
 * A 60-second timer reports failure if the loading window is still referenced.
 */
using System;
using System.Collections;
using DG.Tweening;
using DRARITEC.Audio;
using DRARITEC.Loading;
using DRARITEC.DormeNo.InAppPurchase;
using DRARITEC.DormeNo.UI;
using DRARITEC.IAP;
using Platforms;
using UniRx;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;
using UnityUi.Localization;

namespace DRARITEC.UI
{
    public class SettingsWindow : Window
    {

        [Dependency]
        public PurchaseProcessor PurchaseProcessor { get; set; }

        [Dependency]
        public DRARITEC.Audio.AudioSettings AudioSettings { get; set; }

        [SerializeField]
        private Text _versionText;

        [SerializeField]
        private Button _restoreButton;

        [SerializeField]
        private Toggle _soundButton;

        [SerializeField]
        private Toggle _musicButton;

        private bool _lockRestore;

        private LoadingWindow _loading;

        public override void Start()
        {
            base.Start();
            _musicButton.isOn = AudioSettings.IsMusicOn();
            _soundButton.isOn = AudioSettings.IsSoundOn();
            // Without a Version resource, the version label keeps its scene text; otherwise {0} in
            // SETTINGS_VERSION is replaced with the file's text.
            var verTextAsset = Resources.Load<TextAsset>("Version");

            if (verTextAsset != null)
            {
                var ver = Localization.Get("SETTINGS_VERSION").Replace("{0}", verTextAsset.text);
                this._versionText.text = ver;
            }
            // The restore button is hidden every time the window starts.
            _restoreButton.gameObject.SetActive(false);
        }

        public void Restore()
        {
            // Repeated presses within one second are ignored. The timer that clears the lock is
            // tied to the window's GameObject.
            if (this._lockRestore)
            {
                return;
            }
            this._lockRestore = true;
            Observable.Timer(TimeSpan.FromSeconds(1)).Subscribe(_ =>
            {
                _lockRestore = false;
            }).AddTo(this.gameObject);

            // Without an internet connection, only an alert opens; no restore is started and no
            // handlers are added.
            if (!this.PurchaseProcessor.HasInternetConnection)
            {
                var alertWindow = UIController.OpenWindow("Alert");
                var alert = alertWindow.GetComponent<Alert>();
                alert.Init(Localization.Get("MESSAGE_NO_INTERNET"));
            }
            else
            {
                // The handlers are added before RestorePurchases, so a result raised during that
                // call still reaches them.
                IAPManager.Instance.RestoreSucceeded += RestoreSucceeded;
                IAPManager.Instance.RestoreFailed += RestoreFailed;

                var loadingWindow = UIController.OpenWindow("LoadingCircle");
                _loading = loadingWindow.GetComponent<LoadingWindow>();

                IAPManager.Instance.RestorePurchases();

                // After 60 seconds, RestoreFailed runs whenever _loading is non-null; this timer
                // is also tied to the window's GameObject.
                Observable.Timer(TimeSpan.FromSeconds(60)).Subscribe(_ =>
                {
                    if (_loading != null)
                        RestoreFailed();
                }).AddTo(this.gameObject);
            }
        }

        private void RestoreSucceeded()
        {
            _loading.Close();
            // Both handlers are removed on either outcome, so the next Restore subscribes them
            // afresh rather than twice.
            IAPManager.Instance.RestoreSucceeded -= RestoreSucceeded;
            IAPManager.Instance.RestoreFailed -= RestoreFailed;

            var alertWindow = UIController.OpenWindow("Alert");
            var alert = alertWindow.GetComponent<Alert>();

            alert.Init(Localization.Get("RESTORE_INAPP_SUCCESS"));
        }

        private void RestoreFailed()
        {
            _loading.Close();
            IAPManager.Instance.RestoreSucceeded -= RestoreSucceeded;
            IAPManager.Instance.RestoreFailed -= RestoreFailed;

            var alertWindow = UIController.OpenWindow("Alert");
            var alert = alertWindow.GetComponent<Alert>();

            alert.Init(Localization.Get("RESTORE_INAPP_ERROR"));
        }

        public void OnCheckSettingsMusic()
        {
            // Passes the toggle's current state, so the stored setting follows the toggle after
            // each change.
            this.AudioSettings.ChangeMusicSettings(this._musicButton.isOn);
        }

        public void OnCheckSettingsSound()
        {
            this.AudioSettings.ChangeSoundSetting(this._soundButton.isOn);
        }

        public void ShowConfidentialPoliceButtonPressed()
        {
            StartCoroutine(ConfidentialPoliceButtonPressed());
        }

        private IEnumerator ConfidentialPoliceButtonPressed()
        {
            // Both links open after a 0.1-second wait. The privacy URL comes from localisation.
            yield return new WaitForSeconds(0.1f);
            string url = Localization.Get("SETTINGS_PRIVACY_POLICY_LINK");
            Application.OpenURL(url);
        }

        public void MailTo()
        {
            StartCoroutine(MailToButtonPressed());
        }

        private IEnumerator MailToButtonPressed()
        {
            yield return new WaitForSeconds(0.1f);
            string email = "mailto:support@kidsstudio.example";
            string subject = Localization.Get("SETTINGS_SUPPORT");
            // The subject is URL encoded, so spaces or symbols in the localised text stay valid in
            // the link.
            string url = email + "?subject=" + Uri.EscapeDataString(subject);
            Application.OpenURL(url);
        }
    }
}
