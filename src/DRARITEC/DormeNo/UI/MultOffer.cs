using System;
using DRARITEC.Market;
using DRARITEC.UI;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;

namespace DRARITEC.DormeNo.UI
{
    public class MultOffer : SceneObject, IOpenUrl
    {
        /// <summary>
        /// Store package ID with referral parameters; the market prefix is added when it is opened.
        /// </summary>
        private const string urlMult = "com.example.partnerapp&referrer=utm_source%3Dingame%26utm_campaign%3Dshowcase";

        public event Action<string> OpenUrlCallback;

        [Dependency]
        public BaseUiController UIController { get; set; }

        public void ShowMultBanner()
        {
            OpenUrl();
        }

        /// <summary>
        /// A subscriber takes over handling the URL, for example to insert a parental check; with
        /// none, the store opens directly.
        /// </summary>
        private void OpenUrl()
        {
            if (OpenUrlCallback != null)
                OpenUrlCallback(urlMult);
            else
            {
                var marketUrl = "market://details?id=" + urlMult;
                Application.OpenURL(marketUrl);
            }
        }
    }
}
