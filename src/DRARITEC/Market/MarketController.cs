using System;
using System.Collections;
using Facebook.Unity;
using UnityDI.SceneObjectBinding;
using UnityEngine;

namespace DRARITEC.Market
{
    [RequireComponent(typeof(LoadingMarket))]
    public class MarketController : SceneObject, IOpenUrl
    {
        /// <summary>
        /// Raised with the URL before OpenMarketUrl waits and opens it.
        /// </summary>
        public event Action<string> OpenUrlCallback;
        /// <summary>
        /// Raised with the new AppPause value when a page opens, a message with a path arrives, or
        /// focus returns.
        /// </summary>
        public event Action<bool> MarketControllerChangeState;

        LoadingMarket _marketLoader;

        [Header("Нужно ли открывать ссылки в UniWebView браузером по умолчанию")]
        [SerializeField] private bool _openLinksInExternalBrowser;

        [Header("Показывать UniWebView только после загрузки страницы")]
        [SerializeField] private bool _autoShowWhenLoadComplete;

        private UniWebView _webView;

        /// <summary>
        /// Static, so it is shared by every instance and readable without a reference.
        /// </summary>
        public static bool AppPause { get; private set; }

        public event Action ShowNoInternetMessage;
        public event Action<string> ShowParentControl;



        private void Start()
        {
            // Must run before ShowMarket; RequireComponent ensures the loader is present.
            _marketLoader = GetComponent<LoadingMarket>();
        }

        public void ShowMarket()
        {
            // Offline devices stop here, so the loader's streaming-assets fallback is not reached
            // through ShowMarket.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Debug.Log("[Market] No internet!");
                if (ShowNoInternetMessage != null)
                {
                    ShowNoInternetMessage();
                }


                return;
            }


            // Blocks a second open while a view is loading or shown.
            if (_webView != null)
            {
                Debug.Log("[Market] Web view already opened");
                return;
            }

            if (!_webView)
            {
                _webView = CreateWebView();
            }

            // Create unsubscribes itself, so each ShowMarket handles exactly one Done.
            _marketLoader.Done += Create;
            LoadMarket();
        }


        private void LoadMarket()
        {
            _marketLoader.StartLoading();
        }

        private void Create(string file)
        {
            _marketLoader.Done -= Create;
            // Null means the manifest failed; the view created in ShowMarket is destroyed.
            if (file == null)
            {
                CloseWebView();
                return;
            }
            // Recreated if the view was closed during the download, e.g. by an app pause.
            if (!_webView)
            {
                _webView = CreateWebView();
            }

            string marketFile = file;
            string language = Application.systemLanguage == SystemLanguage.Russian ? "ru" : "en";
            if (!string.IsNullOrEmpty(_marketLoader.Folder))
            {
                // Example: "MarketV2", "en" and "index.html" give MarketV2/en/index.html, which
                // must match the loader's save path.
                marketFile = string.Format("{0}/{1}/{2}", _marketLoader.Folder, language, marketFile);
            }

            string url = string.Format("file://{0}/{1}", Application.persistentDataPath, marketFile);
            // Only spaces are escaped.
            url = url.Replace(" ", "%20");
            Debug.Log("[Market] Opening market: " + url);

            _webView.url = url;
            _webView.openLinksInExternalBrowser = _openLinksInExternalBrowser;
            // Messages are handled only when links stay inside the view.
            if (!_openLinksInExternalBrowser)
            {
                _webView.OnReceivedMessage += OnReceivedMessage;
            }
            _webView.autoShowWhenLoadComplete = _autoShowWhenLoadComplete;
            _webView.Load();
            // With auto-show the view appears once loading completes; otherwise it is shown at
            // once.
            if (!_autoShowWhenLoadComplete)
            {
                _webView.Show();
            }

            AppPause = true;
            Debug.Log("[Market] AppPause - " + AppPause);

            if (MarketControllerChangeState != null)
            {
                MarketControllerChangeState(AppPause);
            }

        }

        private UniWebView CreateWebView()
        {
            // Reuses a scene object named "WebView" if one exists and adds another UniWebView
            // component to it.
            GameObject parent = GameObject.Find("WebView") ?? new GameObject("WebView");

            UniWebView webView = parent.AddComponent<UniWebView>();

            webView.toolBarShow = false;
            return webView;
        }

        private void OnReceivedMessage(UniWebView webView, UniWebViewMessage message)
        {
            Debug.Log("[Market] Message: " + (message.path == null ? "null" : message.path));
            // A message without a path is ignored and leaves AppPause untouched.
            if (message.path == null)
            {
                return;
            }

            AppPause = false;
            if (MarketControllerChangeState != null)
            {
                MarketControllerChangeState(AppPause);
            }

            if (message.path == "close")
            {
                CloseWebView();
                return;
            }

            // The coroutine runs on this component, so destroying the view right after does not
            // stop it.
            StartCoroutine(OpenMarketUrl(message.path));
            CloseWebView();
        }

        private void CloseWebView()
        {
            // Removing a handler that was never added is a no-op in C#.
            _webView.OnReceivedMessage -= OnReceivedMessage;
            _webView.Hide();
            // Destroys the whole object, including a reused "WebView" object.
            Destroy(_webView.gameObject);
            _webView = null;
        }

        public void OnApplicationFocus(bool focus)
        {
            if (focus)
            {
                AppPause = false;
                if (MarketControllerChangeState != null)
                {
                    MarketControllerChangeState(AppPause);
                }
            }
        }

        public void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                Debug.Log("[Market] Application paused");
                if (_webView != null)
                {
                    _webView.Hide();
                    Debug.Log("[Market] Closing web view");
                    CloseWebView();
                }
            }
            else
            {
                // Resuming clears AppPause without raising MarketControllerChangeState.
                AppPause = false;
            }
        }

        public void OnDestroy()
        {
            if (_webView != null)
            {
                CloseWebView();
            }
        }

        public IEnumerator OpenMarketUrl(string url)
        {
            if (OpenUrlCallback != null)
            {
                OpenUrlCallback(url);
            }

            // Waits a tenth of a second after notifying listeners before opening the URL.
            yield return new WaitForSeconds(0.1f);

            Debug.Log("[Market] Open market url: " + url);
            if (!url.StartsWith("http://") && !url.StartsWith("https://") && !url.StartsWith("market://") && !url.StartsWith("itms-apps://"))
            {
                url = "market://details?id=" + url;
            }

            Application.OpenURL(url);
        }
    }
}
