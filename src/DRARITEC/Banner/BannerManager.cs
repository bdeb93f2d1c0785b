using System;
using DRARITEC.UI;
using QuaroLor;
using UnityDI;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DRARITEC.Banner
{
    /// <summary>
    /// The game's front of the cross-promotion banners (QuaroLorMain): shows one when allowed,
    /// with itself as the banner's parental gate, and tells whether one is on screen.
    /// </summary>
    public class BannerManager : IParentalControl
    {
        public event Action Closed;

        public event Action AgeConfirmed;

        [Dependency]
        public BaseUiController UIController { get; set; }

        public bool BannerVisible { get; private set; }

        public void ShowBannerIfPossible()
        {
            var quaroLor = QuaroLorMain.Instance;
            if (quaroLor == null || BannerVisible)
            {
                return;
            }
            quaroLor.BannerClosed -= OnBannerClosed;
            quaroLor.BannerClosed += OnBannerClosed;
            BannerVisible = quaroLor.ShowBannerIfPossible(this);
        }

        /// <summary>
        /// Each tap on the banner gets a new gate window over the UI (a gate answers once), whose
        /// confirmation is passed on; the window is destroyed when it closes.
        /// </summary>
        public void ShowParentalControl()
        {
            var window = Object.Instantiate(UIController.BundleUi.LoadAsset<GameObject>("ParentControlWindow")).GetComponent<ParentControlWindow>();
            window.transform.SetParent(UIController.transform, false);
            window.transform.SetAsLastSibling();
            window.AgeConfirmed += () =>
            {
                var handler = AgeConfirmed;
                if (handler != null) handler();
            };
            window.Closed += closedWindow => Object.Destroy(closedWindow.gameObject);
            window.ShowParentalControl();
        }

        private void OnBannerClosed()
        {
            BannerVisible = false;
            var handler = Closed;
            if (handler != null) handler();
        }
    }
}
