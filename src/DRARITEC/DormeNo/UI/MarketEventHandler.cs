/*
 * Turns MarketController events into UI. A no-internet event shows an alert. A parental-control
 * request stores the URL, opens a ParentControlWindow and subscribes to its confirm, close and
 * fail events. Each of those three handlers removes all three subscriptions, so only the first
 * outcome from a given window is handled. A confirmation runs the controller's OpenMarketUrl
 * coroutine with the stored URL. Failures are counted across windows, and the third one shows an
 * alert and resets the count. OnDestroy removes the controller subscriptions and any still
 * attached to the last window.
 */
using DRARITEC.DormeNo.Data;
using DRARITEC.Market;
using DRARITEC.UI;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using UnityUi.Localization;

namespace DRARITEC.DormeNo.UI
{
    [RequireComponent(typeof(MarketController))]
    public class MarketEventHandler : SceneObject
    {
        /// <summary>
        /// Counts failures across separate windows. Failures 1 and 2 only log; failure 3 shows the
        /// alert and resets the count to 0.
        /// </summary>
        private int _ageFaildCounter;
        private MarketController _controller;

        private string _url;

        private ParentControlWindow _parentControlWindow;

        [Dependency]
        public BaseUiController UIController { get; set; }

        public void Start()
        {
            _controller = GetComponent<MarketController>();
            _controller.ShowNoInternetMessage += OnNoInternet;
            _controller.ShowParentControl += OnShowParentalControl;
        }


        public void OnDestroy()
        {
            _controller.ShowNoInternetMessage -= OnNoInternet;
            _controller.ShowParentControl -= OnShowParentalControl;
            // Only the most recently opened window is tracked, so these are the only window
            // subscriptions removed here.
            if (_parentControlWindow != null)
            {
                _parentControlWindow.AgeConfirmed -= OnAgeConfirmed;
                _parentControlWindow.Closed -= OnParentControlWndClosed;
                _parentControlWindow.AgeFaild -= OnAgeFailed;
            }
        }

        private void OnShowParentalControl(string url)
        {
            Debug.Log("Show parental control for " + url);
            // Stored for OnAgeConfirmed, which runs later. A new request replaces it.
            _url = url;
            _parentControlWindow = UIController.OpenWindow("ParentControlWindow") as ParentControlWindow;
            _parentControlWindow.AgeConfirmed += OnAgeConfirmed;
            _parentControlWindow.Closed += OnParentControlWndClosed;
            _parentControlWindow.AgeFaild += OnAgeFailed;
        }

        private void OnAgeFailed()
        {
            _parentControlWindow.AgeConfirmed -= OnAgeConfirmed;
            _parentControlWindow.Closed -= OnParentControlWndClosed;
            _parentControlWindow.AgeFaild -= OnAgeFailed;
            _ageFaildCounter++;
            Debug.Log("Parental check failed: " + _ageFaildCounter);
            if (_ageFaildCounter < 3)
                return;
            var alert = UIController.OpenWindow("Alert").GetComponent<Alert>();
            alert.Init(Localization.Get("PARENTSCONTROL_FAIL"));
            _ageFaildCounter = 0;
        }

        private void OnParentControlWndClosed(Window obj)
        {
            _parentControlWindow.AgeConfirmed -= OnAgeConfirmed;
            _parentControlWindow.Closed -= OnParentControlWndClosed;
            _parentControlWindow.AgeFaild -= OnAgeFailed;
            Debug.Log("Parental window closed");
        }

        private void OnAgeConfirmed()
        {
            _parentControlWindow.AgeConfirmed -= OnAgeConfirmed;
            _parentControlWindow.Closed -= OnParentControlWndClosed;
            _parentControlWindow.AgeFaild -= OnAgeFailed;
            Debug.Log("Parental check succeeded");
            // OpenMarketUrl runs as a coroutine on this component, so it stops if this object is
            // destroyed.
            StartCoroutine(_controller.OpenMarketUrl(_url));
        }

        private void OnNoInternet()
        {
            var alert = UIController.OpenWindow("Alert").GetComponent<Alert>();
            alert.Init(Localization.Get("MESSAGE_NO_INTERNET"));
        }
    }
}
