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
    /// with a parental gate window ready for a tap on it, and tells whether one is on screen.
    /// </summary>
    public class BannerManager
    {
        public event Action Closed;

        private ParentControlWindow _parentControl;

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
            BannerVisible = quaroLor.ShowBannerIfPossible(CreateParentControl());
        }

        /// <summary>
        /// A hidden gate window under the UI, shown when the banner asks for it and destroyed when
        /// it closes.
        /// </summary>
        private ParentControlWindow CreateParentControl()
        {
            if (_parentControl != null)
            {
                Object.Destroy(_parentControl.gameObject);
            }
            var window = Object.Instantiate(UIController.BundleUi.LoadAsset<GameObject>("ParentControlWindow")).GetComponent<ParentControlWindow>();
            window.transform.SetParent(UIController.transform, false);
            window.gameObject.SetActive(false);
            window.Opening += () =>
            {
                window.gameObject.SetActive(true);
                window.transform.SetAsLastSibling();
            };
            window.Closed += closedWindow => Object.Destroy(closedWindow.gameObject);
            _parentControl = window;
            return window;
        }

        private void OnBannerClosed()
        {
            BannerVisible = false;
            var handler = Closed;
            if (handler != null) handler();
        }
    }
}
