/*
 * Drives scene transitions for the album, minigames and gameplay locations, each run as a cold
 * UniRx observable that closes the current interface, loads the next interface prefab from
 * BundleUi, fades in, loads the scene asynchronously and then shows the opening interface.
 * Location loads go further: they pick or activate a character, fetch a per-location quests UI
 * asset bundle over the network, fall back to a local StreamingAssets copy, and initialise
 * QuestSystem before completing. GameModel.GameState.LastOpenedLocation is the shared state;
 * LoadLocation writes it and LoadLastLocation reads it. A DebugTouch mode logs the UI objects
 * under each touch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using DRARITEC.DormeNo.InAppPurchase;
using DRARITEC.DormeNo.Model;
using DRARITEC.DormeNo.Quest;
using DRARITEC.UI;
using UnityDI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UniRx;
using Debug = UnityEngine.Debug;

namespace DRARITEC.DormeNo.UI
{
    public class UIController : BaseUiController
    {

        [UnityDI.Dependency]
        public DRARITEC.Model.GameModel GameModel { get; set; }

        [UnityDI.Dependency]
        public QuestSystem QuestSystem { get; set; }

        [UnityDI.Dependency]
        public IInAppPurchases InAppPurchases { get; set; }

        /// <summary>
        /// Holds the quests UI bundle for the current location; it is unloaded together with its
        /// loaded objects before a replacement is assigned, so only one location's bundle stays
        /// loaded.
        /// </summary>
        public AssetBundle BundleQuestsUi;

        public Action OnCompleteLoadScene;

        public event Action LocationLoadingFinished;

        public bool DebugTouch;

        protected override void Init()
        {
            base.Init();
            // The location load is queued as an unstarted observable; Observable.Create is cold,
            // so nothing runs until the sequence subscribes to it.
            InitializationSequence.Add(LoadLastLocation());
        }

        private void Wnd_Closed(Window wnd)
        {
            wnd.Closed -= Wnd_Closed;
        }

        public override void OpenAlbum()
        {
            base.OpenAlbum();

            try
            {
                CanShowAds = false;
                ShowFaderAndLoadAlbum("AlbumScene")
                    .DoOnCompleted(HideFader)
                    .Subscribe();
            }
            catch (Exception exception)
            {
                Debug.LogError("Can't load album: " + exception);
                // If starting the album load throws, the last location is reloaded and the album
                // is unloaded once that completes.
                LoadLastLocation()
                    .DoOnCompleted(UnloadAlbum)
                    .Subscribe();
            }
        }

        private IObservable<Unit> ShowFaderAndLoadAlbum(string sceneName)
        {
            // Returning Disposable.Empty means disposing the subscription does not stop a fade or
            // scene load already under way; the observable completes only from the
            // opening-interface callback, which also starts the album coroutine.
            return Observable.Create<Unit>(obs =>
            {
                CloseLastInterface();
                var albumInterfacePrefab = BundleUi.LoadAsset<GameObject>("AlbumInterface");
                var albumInterface = albumInterfacePrefab.GetComponent<Interface>();
                OnInterfaceLoadingStarted(albumInterface);
                _loadingInterfacePrefab = albumInterface;
                ShowFader(true).OnComplete(() =>
                {
                    SceneManager.LoadSceneAsync(sceneName).AsObservable().DoOnCompleted(() =>
                    {
                        ShowOpeningInterface(() => { StartCoroutine(OpenAlbumCoroutine()); obs.OnCompleted(); });
                    }).Subscribe();
                });
                return Disposable.Empty;
            });
        }

        private IObservable<Unit> ShowFaderAndLoadScene(string sceneName, string interfaceName)
        {
            // Completion is signalled only from the opening-interface callback, so a caller's
            // DoOnCompleted action runs after the new scene and the interface named by
            // interfaceName are shown.
            return Observable.Create<Unit>(obs =>
            {
                CloseLastInterface();
                var minigameInterfacePrefab = BundleUi.LoadAsset<GameObject>(interfaceName);
                var minigameInterface = minigameInterfacePrefab.GetComponent<Interface>();
                OnInterfaceLoadingStarted(minigameInterface);
                _loadingInterfacePrefab = minigameInterface;
                ShowFader(true).OnComplete(() =>
                {
                    SceneManager.LoadSceneAsync(sceneName).AsObservable().DoOnCompleted(() =>
                    {
                        ShowOpeningInterface(() =>
                        {
                            obs.OnCompleted();
                        });
                    }).Subscribe();
                });
                return Disposable.Empty;
            });
        }

        public override void LoadMinigame(string minigameName)
        {
            base.LoadMinigame(minigameName);
            ShowFaderAndLoadScene(minigameName, "MinigameInterface")
                    .DoOnCompleted(OnMinigameLoaded)
                    .Subscribe();
        }

        public override void LoadLocation(string locationName)
        {
            base.LoadLocation(locationName);
            // Enum.Parse throws if locationName is not a Locations member name; the state must be
            // written before LoadLastOpenedLocation, which reads it.
            GameModel.GameState.LastOpenedLocation = (Locations)Enum.Parse(typeof(Locations), locationName);
            LoadLastOpenedLocation();
            if (locationName == Locations.LOC_Swamp.ToString())
            {
                ZPlayerPrefs.SetInt("SnowRatingWindow", 1);
            }
        }

        public void LoadLastOpenedLocation()
        {
            LoadLastLocation()
                .DoOnCompleted(() =>
                {
                    // Raised only after LoadLastLocation completes, that is after the quests
                    // bundle is resolved and QuestSystem has been initialised.
                    if (LocationLoadingFinished != null)
                    {
                        LocationLoadingFinished();
                    }
                })
            .Subscribe();
        }

        public IObservable<Unit> LoadLastLocation()
        {
            return Observable.Create<Unit>(obs =>
            {
                var locName = GameModel.GameState.LastOpenedLocation.ToString();
                // Unlocked characters are Leo plus any character reported as purchased; the list
                // is taken before the scene loads and used to choose a character once it has.
                var notLockCharacters = GameModel.GameState.Characters.Where(character =>
                    (character.CharacterType == CharacterType.Leo) ||
                    (InAppPurchases.IsPurchasedCharacter(character.CharacterType))).ToList();

                SwitchPlayList(locName);

                ShowFaderAndLoadScene(locName, "GameplayInterface")
                    .DoOnCompleted(() =>
                    {
                        {
                            Resources.UnloadUnusedAssets();

                            if (OnCompleteLoadScene != null)
                            {
                                OnCompleteLoadScene();
                            }

                            IsSceneLoading = false;
                            // Example: with Leo asleep and no purchases the list is [Leo],
                            // All(IsSleeping) is true and the carousel opens; an empty list also
                            // satisfies All. With an awake character and none active, the last
                            // active one is reactivated if awake, otherwise the first awake one is
                            // switched to through GameModel.
                            if (notLockCharacters.All(ch => ch.IsSleeping))
                            {
                                OpenWindow("SelectCharacterWindowCarousel");
                            }
                            else if (notLockCharacters.Any(ch => !ch.IsSleeping))
                            {
                                if (notLockCharacters.All(ch => !ch.IsActive))
                                {
                                    // Single throws unless exactly one unlocked character has the
                                    // LastActiveCharacter type.
                                    var character = notLockCharacters.Single(ch => ch.CharacterType == GameModel.GameState.LastActiveCharacter);
                                    if (character.IsSleeping)
                                    {
                                        character = notLockCharacters.First(cha => !cha.IsSleeping);
                                        GameModel.ChangeCharacter(character.CharacterType);
                                    }
                                    else
                                    {
                                        character.IsActive = true;
                                    }

                                }
                            }

                            if (BundleQuestsUi != null)
                            {
                                BundleQuestsUi.Unload(true);
                            }

                            // Example: with _uiAssetBundlesPath "P/" and LOC_Swamp, the bundle URL
                            // is "P/loc_swamp_questsui" and its version is read from
                            // "P/loc_swamp_questsui_version.txt".
                            var url = string.Format("{0}{1}_questsui", _uiAssetBundlesPath, locName.ToLower());
                            var version = 0;
                            var urlVersion = url + "_version.txt";
                            ObservableWWW.Get(urlVersion).Subscribe(s =>
                            {
                                // A version file that does not parse as an integer gives version 0
                                // for the cache lookup.
                                if (!int.TryParse(s, out version))
                                {
                                    version = 0;
                                }
                                print(string.Format("Version of asset {0} is {1}", url, version));
                                // LoadFromCacheOrDownload reuses a cached bundle with the same URL
                                // and version, so raising the number in the version file forces a
                                // new download.
                                ObservableWWW.LoadFromCacheOrDownload(url, version).Subscribe(
                                    asset =>
                                    {
                                        // A bundle, a null bundle, a download error and a failed
                                        // version fetch each end with QuestSystem.Init and
                                        // completion, using the local bundle whenever no remote
                                        // one was obtained.
                                        if (asset == null)
                                        {
                                            LoadLocalAssets(locName);
                                        }
                                        else
                                        {
                                            BundleQuestsUi = asset;
                                        }

                                        QuestSystem.Init(locName);
                                        obs.OnCompleted();
                                    },
                                    error =>
                                    {
                                        LoadLocalAssets(locName);
                                        QuestSystem.Init(locName);
                                        obs.OnCompleted();
                                    });
                            }, exception =>
                             {
                                 LoadLocalAssets(locName);
                                 QuestSystem.Init(locName);
                                 obs.OnCompleted();
                             }
                        );
                        }
                    }).Subscribe();
                return Disposable.Empty;
            });
        }

        private void LoadLocalAssets(string locName)
        {
            {
                // Reads the bundle synchronously from StreamingAssets; for LOC_Swamp the file is
                // "<streamingAssetsPath>/AssetBundles/loc_swamp_questsui.unity3d".
                var url = string.Format("{1}/AssetBundles/{0}_questsui", locName.ToLower(), Application.streamingAssetsPath);
                print("Loading local asset bundles from " + url);
                if (BundleQuestsUi != null)
                {
                    BundleQuestsUi.Unload(true);
                }
                BundleQuestsUi = AssetBundle.LoadFromFile(url + ".unity3d");
            }
        }

        public override void Update()
        {
            base.Update();
            if (!DebugTouch) return;

            // The touch branch fires on every frame a finger is down, while the mouse branch fires
            // only on the frame the button goes down.
            if (Input.touchCount > 0)
            {
                OnPointerDown(Input.GetTouch(0).position);
            }
            if (Input.GetMouseButtonDown(0))
            {
                OnPointerDown(Input.mousePosition);
            }
        }

        public void OnPointerDown(Vector2 position)
        {
            // Raycasts through every EventSystem raycaster at the position and logs the hits in
            // order, e.g. "Touch=>Button:Touch=>Panel:" for two hits; nothing is logged when no UI
            // is hit.
            var pointer = new
            PointerEventData(EventSystem.current)
            {
                position = position
            };
            List<RaycastResult> hits = new List<RaycastResult>();
            EventSystem.current.RaycastAll(pointer, hits);
            var touchedObjects = string.Empty;
            hits.ForEach(hit => touchedObjects += "Touch=>" + hit.gameObject.name + ":");
            if (!string.IsNullOrEmpty(touchedObjects))
            {
                Debug.Log(touchedObjects);
            }
        }
    }
}
