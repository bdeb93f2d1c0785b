/*
 * Central UI controller that survives scene loads and manages full-screen interfaces, a stack of
 * popup windows, two fade overlays, a loading circle and an input-blocking overlay. Awake creates
 * the faders and runs InitializationSequence step by step. The base step loads localization and
 * configs, shows the splash interfaces and loads the UI asset bundle that OpenWindow(string) and
 * content windows take prefabs from. Opened windows are pushed on a stack whose top is the newest,
 * and they pause the gameplay player agent until closed. Location and minigame loads set ad
 * eligibility and announce a music playlist through an event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using DRARITEC.Audio;
using DRARITEC.Banner;
using DRARITEC.Config;
using DRARITEC.DormeNo;
using DRARITEC.DormeNo.UI;
using UniRx;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace DRARITEC.UI
{
    public class BaseUiController : SceneObject
    {
        public const string WebRecourcePatch = "http://cdn.studio.example/app/Update3/";

        protected string _uiAssetBundlesPath = WebRecourcePatch + "AssetBundles/android/";
        /// <summary>
        /// Awake runs these one after another. Subclasses append to the list in Init overrides, and
        /// where they add relative to the base.Init call decides whether their steps run before or
        /// after the loading sequence.
        /// </summary>
        protected List<IObservable<Unit>> InitializationSequence = new List<IObservable<Unit>>();
        [Dependency] public BannerManager BannerManager { get; set; }
        private AlbumWindow _albumWindowPrefab;
        /// <summary>
        /// The top of the stack is the most recently opened window, and LINQ or foreach enumeration
        /// visits windows newest first.
        /// </summary>
        private Stack<Window> _openedWindows = new Stack<Window>();
        [SerializeField] private float _showLogoTime;
        /// <summary>
        /// Prefabs that OpenInterface finds by exact name. ShowLoadingCoroutine clears this array
        /// once the splash sequence ends.
        /// </summary>
        [SerializeField] private Interface[] _localInterfaces;
        /// <summary>
        /// When set, the splash interfaces and their waits are skipped, and only configs and the UI
        /// bundle are loaded.
        /// </summary>
        [SerializeField] private bool _skipLoading;
        public bool SkipLoading { get {return _skipLoading;} }
        [SerializeField] private Fader _faderPrefab;
        [SerializeField] private Fader _faderAnimalsPrefab;
        [SerializeField] private GameObject _loadingCirclePrefab;
        [SerializeField] private GameObject _NoBandlesPrefab;
        /// <summary>
        /// Shown by BlockInput. Update moves it to the last sibling every frame so it stays above
        /// windows opened later.
        /// </summary>
        [SerializeField] private GameObject _blockUI;
        /// <summary>
        /// When unassigned, windows, faders and the loading circle are parented to this
        /// controller's own transform.
        /// </summary>
        [SerializeField] [Tooltip("Если нет этого компонента, то окна появляются UIController")] private Transform _rootTransform;
        [Dependency] public RemoteConfigSystem RemoteConfigSystem { get; set; }
        public AssetBundle BundleUi { get; private set; }
        /// <summary>
        /// Suffix for the visit-count keys kept by CheckLocationForFirstTime, for example
        /// "Forest_showedTimes".
        /// </summary>
        private const string CheckPostfix = "_showedTimes";
        private bool _isAgeConfirmed;
        protected GameObject _loadingCircle;
        /// <summary>
        /// Set by LoadLocation: false on the first visit to a location and always for "Album", true
        /// on later visits.
        /// </summary>
        public bool CanShowAds { get; protected set; }
        private Fader _fader;
        private Fader _faderAnimals;
        protected Interface _loadingInterfacePrefab;
        private Interface _lastLoadedInterface;
        private Window _lastOpenedWindow; 
        public bool IsMinigame { get; set; } 
        public event Action<string> OnPlaylistSwitched;
        public event Action MinigameLoaded;
        public event Action UiAssetBundlesLoaded;
        public event Action FaderHided;
        AssetBundle _albumAssetBundle;

        private void OnUiAssetBundlesLoaded()
        {
            var handler = UiAssetBundlesLoaded;
            if (handler != null)
                handler();
        }
        
        /// <summary>
        /// Lifts the input block set by LoadMinigame, then notifies listeners.
        /// </summary>
        protected void OnMinigameLoaded()
        {
            BlockInput(false);
            var handler = MinigameLoaded;
            if (handler != null)
                handler();
        }
        
        public bool IsSceneLoading { get; set; } 
        public event Action<Interface> InterfaceLoadingStarted;
        /// <summary>
        /// Sets IsSceneLoading before notifying, so listeners already see the flag.
        /// </summary>
        public void OnInterfaceLoadingStarted(Interface iface)
        {
            IsSceneLoading = true;
            var handler = InterfaceLoadingStarted;
            if (handler != null)
                handler(iface);
        }

        /// <summary>
        /// Blocks input until OnMinigameLoaded runs, marks the minigame state and announces the
        /// minigame's playlist.
        /// </summary>
        public virtual void LoadMinigame(string minigameName)
        {
            BlockInput(true);
            IsMinigame = true;
            var skipFirstBtn = string.Empty;
            // Enum.Parse throws for a name that is not a MiniGame member. Paired minigames share
            // one playlist, and a member with no case passes the empty string on.
            switch ((MiniGame) Enum.Parse(typeof(MiniGame), minigameName))
            {
                case MiniGame.Catch_Leo:
                case MiniGame.Catch_Mila:
                    skipFirstBtn = "Minigame normal";
                    break;
                case MiniGame.Memory_Leo:
                case MiniGame.Memory_Yara:
                    skipFirstBtn = "Minigame slow";
                    break;
                case MiniGame.Runner_Tig:
                case MiniGame.Runner_Yara:
                    skipFirstBtn = "Minigame intensive";
                    break;
                case MiniGame.Labyrinth_Mila:
                case MiniGame.Labyrinth_Leo:
                    skipFirstBtn = "Minigame slow2";
                    break;
                case MiniGame.Simon_Mila:
                case MiniGame.Simon_Tig:
                    skipFirstBtn = "Minigame ambient";
                    break;
                case MiniGame.Snowfall:
                    skipFirstBtn = "Minigame Snowfall";
                    break;
                case MiniGame.FindPath:
                    skipFirstBtn = "Minigame Findpath";
                    break;
                case MiniGame.Rafting:
                    skipFirstBtn = "Minigame Rafting";
                    break;
                case MiniGame.Snakes:
                    skipFirstBtn = "Minigame Snakes";
                    break;
            }
            SwitchPlayList(skipFirstBtn);
        }

        public virtual void LoadLocation(string locationName)
        {
            IsMinigame = false;
            // First visit to "Forest" stores 1 and gets true, so CanShowAds is false. The second
            // visit stores 2 and gets false, so CanShowAds is true.
            CanShowAds = !CheckLocationForFirstTime(locationName);
        }

        protected void SwitchPlayList(string playlist)
        {
            if (OnPlaylistSwitched != null)
                OnPlaylistSwitched(playlist);
        }

        public int OpenedWindowsCnt { get { return _openedWindows.Count();} } 
        public Window LastOpenedWindow  {  get { return  _lastOpenedWindow;  } }
        public event Action<Interface> InterfaceOpened;

        public void BlockInput(bool block)
        {
            if (block) {
                // Update keeps this overlay last among its siblings.
                _blockUI.SetActive(true);
            } else {
                _blockUI.SetActive(false);
            }
        }

        private void OnInterfaceOpened(Interface i)
        {
            if (InterfaceOpened != null)
                InterfaceOpened(i);
        } 
        
        public Window GetOpenedWindowByName(string windowName)
        {
            // Matches by substring, newest first. Instantiated clones are named "<prefab>(Clone)",
            // so a plain prefab name still matches.
            return _openedWindows.FirstOrDefault(w => w.name.Contains(windowName));
        }
        
        public Window GetWindowByContent(string contentName)
        {
            // Only CustomContentWindow instances are checked, newest first, by substring of their
            // content object's name.
            foreach (var item in _openedWindows.Where(w => w is CustomContentWindow))
            {
                var window = item as CustomContentWindow;
                if (window.ContentName.Contains(contentName))
                    return window;
            }

            return null;
        }
        
        public event Action<Window> WindowOpened;
        private void OnWindowOpened(Window wnd)
        {
            if (WindowOpened != null)
                WindowOpened(wnd);
        }
        
        public event Action<Window> WindowClosed;
        private void OnWindowClosed(Window wnd)
        {
            // Undoes the pause that OpenWindow applied while a gameplay interface with a player
            // agent was current.
            var l = OpenedInterface as GameplayInterface;
            if (l != null && l.PlayerAgent != null)
                l.PlayerAgent.PauseFromUI(false);
            
            // Unsubscribes so this runs once per window. It does not pop the window from
            // _openedWindows.
            wnd.Closed -= OnWindowClosed;
            if (WindowClosed != null)
                WindowClosed(wnd);
        }

        /// <summary>
        /// Reflects only the plain fader's active state, not the animal fader's.
        /// </summary>
        public bool FaderIsVisible { get { return _fader.gameObject.activeSelf; }} 
        
        /// <summary>
        /// ShowOpeningInterface calls this before instantiating the next interface, so only one
        /// interface stays alive.
        /// </summary>
        public void CloseLastInterface()
        {
            if (_lastLoadedInterface != null)
            {
                _lastLoadedInterface.Close();
                Destroy(_lastLoadedInterface.gameObject);
            }
        }
        protected IEnumerator LoadAlbumFromLocal()
        {
            var path = Application.streamingAssetsPath + "/AssetBundles/album";
            print("Loading local album asset bundle from " + path);
            AssetBundleCreateRequest req = null;
            // Unity will not load a bundle that is already loaded, so any previous album bundle is
            // unloaded first. Unload(true) also destroys objects created from it.
            if (_albumAssetBundle != null )
            {
                _albumAssetBundle.Unload(true);
            }
            req = AssetBundle.LoadFromFileAsync(path + ".unity3d");

            yield return req;
            _albumAssetBundle = req.assetBundle;
            var prefab = _albumAssetBundle.LoadAsset<GameObject>("AlbumWindowNew_");
            var albumWindowPrefab = prefab.GetComponent<AlbumWindow>();
            
            var albumWnd = OpenWindow(albumWindowPrefab);
            // As first sibling the album renders beneath the parent's other children, so faders
            // and later windows stay above it.
            albumWnd.GetComponent<RectTransform>().SetAsFirstSibling();
            _isAssetBundlesLoaded = true;
        }
        public void UnloadAlbum()
        {
            Debug.Log("AlbumUnload");
            if(_albumAssetBundle != null)
            {
                // Unload(true) also destroys assets loaded from the bundle.
                _albumAssetBundle.Unload(true);
                _isAssetBundlesLoaded = false;
                _albumAssetBundle = null;
            }
        }
        /// <summary>
        /// Empty hook. Subclasses can start OpenAlbumCoroutine from here.
        /// </summary>
        public virtual void OpenAlbum()
        {

        }

        protected IEnumerator OpenAlbumCoroutine()
        {
            yield return LoadAlbumFromLocal();
        }

        private void AlbumWndClosed(Window albumWnd)
        {
            albumWnd.Closed -= AlbumWndClosed;
            _albumWindowPrefab = null;
            Resources.UnloadUnusedAssets();
        }

        public Window OpenWindow(string windowPrefabName)
        {
            // Requires BundleUi, which is set by LoadLocalAssetCoroutine. The name is an asset
            // name inside the UI bundle.
            var wndPrefab = BundleUi.LoadAsset<GameObject>(windowPrefabName);
            return OpenWindow(wndPrefab.GetComponent<Window>() );
        }

        public Window OpenWindow(Window wndPrefab)
        {
            var l = OpenedInterface as GameplayInterface;
            // The pause is applied before the duplicate check, so it also applies when an existing
            // window is returned. BuddyPopUp windows do not pause.
            if (l != null && l.PlayerAgent != null && !(wndPrefab is BuddyPopUp))
                l.PlayerAgent.PauseFromUI(true);
                        
            // A clone is named "<prefab>(Clone)", so reopening the newest window's prefab returns
            // that same instance. Only the newest window is checked.
            if (_lastOpenedWindow && _lastOpenedWindow.name.Contains(wndPrefab.name))
                return _lastOpenedWindow;
            var wnd = Instantiate(wndPrefab);
            wnd.transform.SetParent(_rootTransform == null ? transform : _rootTransform);
            wnd.transform.localScale = Vector3.one;
            var rt = wnd.GetComponent<RectTransform>();
            // Zero offsets make the rect match its anchors, which fills the parent when the
            // anchors stretch.
            rt.offsetMin = rt.offsetMax = Vector2.zero;
            _openedWindows.Push(wnd);
            _lastOpenedWindow = wnd;
            wnd.Open();
            
            OnWindowOpened(wnd);
            // Subscribed after Open. OnWindowClosed later unpauses and raises WindowClosed.
            wnd.Closed += OnWindowClosed;
            return wnd;
        }

        public void OnDestroy()
        {
            // Pops every window and closes each without animation when the controller is
            // destroyed.
            while (_openedWindows.Count > 0)
            {
                var wnd = _openedWindows.Pop();
                wnd.InstantClose();
            }
        }
        public void CloseAllWindows()
        {
            // Destroys the window objects directly, without calling Close on them.
            while (_openedWindows.Count > 0)
            {
                var wnd = _openedWindows.Pop();
                Destroy(wnd.gameObject);
            }
        }

        public void CloseLastWindow()
        {
            if (_openedWindows.Count == 0)
                return;
            // Peek leaves the window on the stack; this method only calls the window's Close.
            var wnd = _openedWindows.Peek();
            wnd.Close();
        }

        public void CloseWindow(string windowName)
        {
            CloseWindow(_openedWindows.FirstOrDefault(wnd => wnd.name.Contains(windowName)));
        }

        public void CloseWindow(Window window)
        {
            // The sound plays even when nothing is open or the window is not in the stack.
            Sound.Close.Play();
            if (_openedWindows.Count == 0)
                return;
            var windowsStack = new Stack<Window>();
            // Windows above the target are set aside and then pushed back in their original order.
            // With stack A, B, C and target B, C is set aside, B is destroyed, and C goes back on
            // top of A.
            if (_openedWindows.Contains(window))
            {
                while (_openedWindows.Count > 0)
                {
                    var wnd = _openedWindows.Pop();
                    // A popped window matches when the target's name contains its name, so the
                    // first match from the top is destroyed.
                    if (window.name.Contains(wnd.name))
                    {
                        Destroy(wnd.gameObject);
                        break;
                    }
                    else
                    {
                        windowsStack.Push(wnd);
                    }
                }
                while (windowsStack.Count > 0)
                {
                    var wnd = windowsStack.Pop();
                    _openedWindows.Push(wnd);
                }
            }
            UnityEngine.Resources.UnloadUnusedAssets();
        }

        // ReSharper disable Unity.PerformanceAnalysis
        protected void ShowOpeningInterface(Action callback = null)
        {
            // The fader starts fading out while the new interface is built beneath it.
            HideFader();
            // When OpenInterface found no prefab, only the fader is hidden and the callback is not
            // run.
            if (_loadingInterfacePrefab == null)
                return;
            CloseLastInterface();
            var i = Instantiate(_loadingInterfacePrefab);
            // Logo interfaces stay under the controller's own transform; all others go under the
            // root transform.
            if (i.name.ToLower().Contains("gamelogo"))
            {
                i.transform.SetParent(transform);
            } 
            else 
            {
                i.transform.SetParent(_rootTransform == null ? transform : _rootTransform);
            }
            i.transform.localScale = Vector3.one;
            // Moving both faders to the end keeps them drawn over the new interface when they
            // share its parent.
            _fader.GetComponent<RectTransform>().SetAsLastSibling();
            _faderAnimals.GetComponent<RectTransform>().SetAsLastSibling();
            var rt = i.GetComponent<RectTransform>();
            rt.offsetMin = Vector2.zero;
            rt.offsetMax = Vector2.zero;
            // When entering gameplay, input unblocks at once if no windows are open. Otherwise it
            // unblocks through AllWindowsClosed as the last window starts closing.
            if (i is GameplayInterface)
            {
                if (OpenedWindowsCnt > 0)
                {
                    foreach (var item in _openedWindows)
                    {
                        item.Closing += () => AllWindowsClosed(item);
                    }
                }
                else 
                {
                    BlockInput(false);
                }
            }
            // A banner is tried only on the way from a minigame interface back to gameplay, once
            // the rating key exists and ads are allowed.
            if (_lastLoadedInterface is MiniGameInterface && i is GameplayInterface && PlayerPrefs.HasKey("RattingDialogShow") && CanShowAds) 
            {
                     BannerManager.ShowBannerIfPossible();
            }
            _lastLoadedInterface = i;
            print("Showing interface " + i.name);
            i.Open();
            OnInterfaceOpened(i);
            OpenedInterface = i;
            // Finds a scene object named "Camera" and uses it as the canvas camera. If none is
            // found, the canvas camera stays as it was.
            var cam = GameObject.Find("Camera");
            if (cam)
                GetComponent<Canvas>().worldCamera = cam.GetComponent<Camera>();
            if (callback != null)
                callback();
        }

        /// <summary>
        /// Runs from a Closing event: a window with an appearing part is still in the stack then,
        /// one without it has already been removed, so the closing window itself is not counted.
        /// </summary>
        private void AllWindowsClosed(Window closing)
        {
            if (_openedWindows.All(w => w == closing))
                BlockInput(false);
        }

        public Interface OpenedInterface { get; private set; }

        public Tweener ShowFader(bool isAnimals = true)
        {
            // The animal fader is the default. The returned tween lets callers chain OnComplete,
            // as OpenInterface does.
            _currentFader = isAnimals ? _faderAnimals : _fader;
            _currentFader.gameObject.SetActive(true);
            return _currentFader.Show();
        }

        public void HideFader()
        {
            // Does nothing until ShowFader has run at least once.
            if (_currentFader == null)
                return;
            // FaderHided fires when the fade-out starts playing; the fader object is deactivated
            // only when the tween completes.
            _currentFader.Hide().OnPlay(() =>
            {
                if (FaderHided != null)
                    FaderHided();
            }).OnComplete(() => _currentFader.gameObject.SetActive(false));
        }

        private Fader _currentFader;

        public void ShowLoadingCircle()
        {
            // Moving the circle last draws it over siblings added since Start.
            _loadingCircle.GetComponent<RectTransform>().SetAsLastSibling();
            _loadingCircle.SetActive(true);
        }

        public void HideLoadingCircle()
        {
            _loadingCircle.SetActive(false);
        }

        protected virtual void Init()
        {
            // The base step runs first unless a subclass adds steps before calling base.Init.
            InitializationSequence.Add(Observable.FromCoroutine(ShowLoadingCoroutine));
        }

        private bool _isAssetBundlesLoaded;

        private IEnumerator LoadLocalAssetCoroutine()
        {
            var req = AssetBundle.LoadFromFileAsync(Application.streamingAssetsPath + "/AssetBundles/ui.unity3d");
            yield return req;

            BundleUi = req.assetBundle;
            _isAssetBundlesLoaded = true;
            OnUiAssetBundlesLoaded();
        }

        public bool IsInitialized { get; private set; }
        
        public override void Awake()
        {
            base.Awake();
            // The faders are created in Awake because the sequence subscribed below can open
            // interfaces before Start. Start parents the faders and hides them.
            _fader = Instantiate(_faderPrefab);
            _faderAnimals = Instantiate(_faderAnimalsPrefab);
            Init();
            // Concat subscribes to each step only after the previous one completes, and
            // IsInitialized turns true after the last step.
            InitializationSequence.Concat().Subscribe(_ => { }, () => { IsInitialized = true; });
        }

        private void Start()
        {
            // Keeps the controller, its windows and its overlays alive across scene loads.
            DontDestroyOnLoad(gameObject);
            _loadingCircle = Instantiate(_loadingCirclePrefab);
            PrepareFader(_fader);
            PrepareFader(_faderAnimals);
            
            _loadingCircle.transform.SetParent(_rootTransform == null ? transform : _rootTransform);
            _loadingCircle.transform.localScale = Vector3.one;
            var rt = _loadingCircle.GetComponent<RectTransform>();
            rt.offsetMax = rt.offsetMin = Vector2.zero;
            _loadingCircle.SetActive(false);
        }

        private void PrepareFader(Fader fader)
        {
            fader.transform.SetParent(_rootTransform == null ? transform : _rootTransform);
            fader.transform.localScale = Vector3.one;
            var rt = fader.GetComponent<RectTransform>();
            rt.offsetMax = rt.offsetMin = Vector2.zero;
            fader.gameObject.SetActive(false);
        }

        private void LoadAssetBundlesFromFtp(string url)
        {
            _loadingCirclePrefab.SetActive(true);
            var version = 0;
            var versionPatch = url + "_version.txt";
            ObservableWWW.Get(versionPatch).DoOnError(error =>
            {
                StartCoroutine(LoadLocalAssetCoroutine());
            }).Subscribe(s =>
            {
                version = int.Parse(s);
                print(string.Format("Version of asset {0} is {1}", url, version));
                ObservableWWW.LoadFromCacheOrDownload(url, version).DoOnError(error =>
                {
                    StartCoroutine(LoadLocalAssetCoroutine());
                }).Subscribe(asset =>
                {
                    BundleUi = asset;
                    _isAssetBundlesLoaded = true;
                    OnUiAssetBundlesLoaded();
                });
            });
        }

        private bool CheckLocationForFirstTime(string locToCheck)
        {
            // "Album" always counts as a first visit. Other names store 1 on the first call and
            // return true, then increment the stored count on each later call and return false.
            if (locToCheck == "Album")
                return true;
            var key = locToCheck + CheckPostfix;
            if (!ZPlayerPrefs.HasKey(key)) {
                ZPlayerPrefs.SetInt(key, 1);
                return true;
            }
            var value = ZPlayerPrefs.GetInt(key);
            value++;
            ZPlayerPrefs.SetInt(key, value);
            return false;
        }

        public virtual void Update()
        {
           if (Input.GetKeyDown(KeyCode.Escape))
            {
                // On Escape: the top window is closed unless it is exempt. When no window is open,
                // a running minigame ends, and otherwise the application quits.
                var mg = FindObjectOfType<MinigameBase>();
                if (_openedWindows.Count > 0)
                {
                    // First() on a stack is its top, the same window CloseLastWindow would close.
                    var wnd = _openedWindows.First();
                   
                    // With the character selection window on top or a minigame running, Escape
                    // cancels an end-brief window if one exists instead of closing. Chest and
                    // calling windows ignore Escape.
                    if (!wnd.name.Contains("SelectCharacterWindow") && mg == null)
                    {
                        if (!wnd.name.Contains("OpenChestWindow") && !wnd.name.Contains("MotherCalling"))
                            CloseLastWindow();
                    } 
                    else 
                    {
                        var endSesBrfWnd = FindObjectOfType<EndBriefWindow>();
                        if (endSesBrfWnd != null)
                            endSesBrfWnd.Cancel();
                    }
                }
                else  	if (mg != null) {
                    mg.Done();
                }
				else {
                    Application.Quit();
                }
            }
            // Runs every frame so the input blocker stays above anything added since.
            _blockUI.transform.SetAsLastSibling();
        }

        public void ShowWithParentControl(string wndName)
        {
            OpenWindow(wndName);
        }
        private string wndAfteParentControl = string.Empty;

        private void IsAgeConfirmed()
        {
            _isAgeConfirmed = true;
        }

        private void ParentControlWndClosed(Window wnd)
        {
            if (_isAgeConfirmed)
            {
                _isAgeConfirmed = false;
                var pWnd = OpenWindow(wndAfteParentControl);
            }
        }

        private void OpenInterface(string interfacePrefabName, bool withFader = true, bool faderAnimals = true, Action callback = null)
        {
            // Exact name match against the local prefabs. A miss leaves the prefab null.
            _loadingInterfacePrefab = _localInterfaces.FirstOrDefault(i => i.name == interfacePrefabName);
            // Fades in before swapping only when asked and the plain fader is not already shown;
            // otherwise the swap happens at once.
            if (withFader && !FaderIsVisible)
                ShowFader(faderAnimals).OnComplete(() => ShowOpeningInterface(callback));
            else
            {
                ShowOpeningInterface(callback);
            }
        }

        public IEnumerator ShowLoadingCoroutine()
        {
            // Localization is always loaded first. The skip branch loads configs and the UI bundle
            // with no splash.
            RemoteConfigSystem.CopyDataFromResourcesToPersistent();
            yield return RemoteConfigSystem.LoadLocalization();
            if (_skipLoading)
            {
                yield return RemoteConfigSystem.LoadConfigsCoroutine();
                yield return LoadUiAssetBundles();
            }
            else 
            {
                // The first splash opens without a fader and stays for 5 seconds.
                OpenInterface("ObbevioInterface", false);
                yield return new WaitForSeconds(5);
                // Passing false for faderAnimals uses the plain fader.
                OpenInterface("GameLogoInterface", true, false);
                yield return RemoteConfigSystem.LoadConfigsCoroutine();
                yield return LoadUiAssetBundles();
                OpenInterface("Headphones_Advise", true, false);
                yield return new WaitForSeconds(2);
                
                // After the splash screens, the local prefabs are destroyed and the array set to
                // null, so OpenInterface has nothing left to search.
                for (int i = 0; i < _localInterfaces.Length; i++)
                {
                    Destroy(_localInterfaces[i]);
                    _localInterfaces[i] = null;
                }
                _localInterfaces = null;
                // Waiting one frame lets the Destroy calls take effect before unused assets are
                // unloaded.
                yield return null;
                Resources.UnloadUnusedAssets();
            }
        }

        private IEnumerator LoadUiAssetBundles()
        {
            var time = 0f;
            yield return LoadLocalAssetCoroutine();
            // Only one frame's deltaTime is subtracted. With _showLogoTime 3 and a 0.02 s frame,
            // the wait is 2.98 s, and it is never negative.
            time += Time.deltaTime;
            yield return new WaitForSeconds(Mathf.Max(0, _showLogoTime - time));
        }
    }
}
