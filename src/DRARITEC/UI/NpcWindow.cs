/*
 * Runs the NPC quest window: it shows the selected NPC's icon on the gameplay interface, loads
 * quest content prefabs from an asset bundle, and slides a briefing panel in and out while a
 * voice-over plays on the Quests audio bus. SetContent starts an async load whose completion
 * initialises the content and calls ShowBriefing. ShowBriefing calls PlaySound, and what PlaySound
 * starts (the content's subject or a six-second coroutine) ends in HideBriefing. Handlers on the
 * UI controller hide the window when minigames load or gameplay interfaces open, and stop quest
 * audio when another interface starts loading.
 */
using System;
using System.Diagnostics;
using DarkTonic.MasterAudio;
using DG.Tweening;
using DRARITEC.Loading;
using DRARITEC.DormeNo;
using DRARITEC.DormeNo.Quest;
using DRARITEC.DormeNo.UI;
using UniRx;
using UnityDI;
using Debug = UnityEngine.Debug;
using UnityEngine;
using UnityEngine.UI;
using UnityUi.Localization;

namespace DRARITEC.UI
{
    public class NpcWindow : CustomContentWindow
    {
        [Dependency]
        public QuestSystem QuestSystem { get; set; }
        [SerializeField]
        private Sprite _pandigaIcon;
        [SerializeField]
        private Sprite _pcheluhIcon;
        [SerializeField]
        private Sprite _birdIcon;
        [SerializeField]
        private Sprite _batIcon;
        [SerializeField]
        private Sprite _littleBatIcon;
        [SerializeField]
        private Sprite _beaver1Icon;
        [SerializeField]
        private Sprite _beaver2Icon;
        [SerializeField]
        private Sprite _bunnyIcon;
        [SerializeField]
        private Sprite _deerIcon;
        [SerializeField]
        private Sprite _owlIcon;
        [SerializeField]
        private Sprite _salmonIcon;
        [SerializeField]
        private Sprite _lizardIcon;
        [SerializeField]
        private Sprite _lizard2Icon;
        [SerializeField]
        private Sprite _lizard3Icon;
        [SerializeField]
        private Sprite _lizard4Icon;
        [SerializeField]
        private Sprite _squirrel1Icon;
        [SerializeField]
        private Sprite _squirrel2Icon;
        [SerializeField]
        private Sprite _spiderIcon;
        [SerializeField]
        private Sprite _harzIcon;
        [SerializeField]
        private Sprite _harz2Icon;
        [SerializeField]
        private Sprite _harz3Icon;
        [SerializeField]
        private Sprite _vyushkaIcon;
        [SerializeField]
        private Sprite _zaviruhaIcon;
        [SerializeField]
        private Sprite _wolfIcon;
        [SerializeField]
        private Sprite _bullfinchIcon;
        [SerializeField]
        private Sprite _polozIcon;
        [SerializeField]
        private Sprite _feofanIcon;

        [SerializeField]
        private GameObject _briefing;
        [SerializeField]
        private GameObject _contentContainer;

        /// <summary>
        /// Seconds over which the Quests bus fades out before it is stopped, both when another
        /// interface starts loading and when a new briefing replaces a playing one.
        /// </summary>
        private float _fadeTime = 0.3f;

        /// <summary>
        /// The briefing's y position as laid out in the scene, captured in Awake before any tween
        /// moves it. ShowBriefing slides the panel to y 0, and HideBriefing slides it back to this
        /// position.
        /// </summary>
        private Vector2 _initialBreafingPosition;

        /// <summary>
        /// Set from the loaded content prefab. When it is null, PlaySound falls back to a
        /// six-second timer instead of the content's voice-over.
        /// </summary>
        private QuestWindowContent _questWindowContent;

        /// <summary>
        /// Handle to the fallback hide timer, kept so HideBriefing can stop it when the briefing is
        /// hidden some other way first.
        /// </summary>
        private Coroutine _waitAndHideBriefingCoroutine;

        /// <summary>
        /// Exposes _contentContainer to the base window as this window's content placeholder.
        /// </summary>
        protected override GameObject ContenrPlaceholder
        {
            get { return _contentContainer; }
        }

        public Npcs SelectedNpc { get; private set; }

        /// <summary>
        /// SwitchBriefingVisibility reads this flag. It becomes true when ShowBriefing starts and
        /// turns false only when the hide tween completes.
        /// </summary>
        public bool IsBriefingVisible { get; private set; }

        /// <summary>
        /// Set by the two-argument SetContent and cleared by the one-argument one;
        /// ContentResourceLoaded passes it to the content's Init.
        /// </summary>
        private string _localizationKey;

        /// <summary>
        /// Assigned in PlaySound and cleared only in ShowBriefing. After any earlier voice-over,
        /// even a finished one, the next ShowBriefing therefore takes the fade-out path first.
        /// </summary>
        private IDisposable _subsctiptionToSound;
        /// <summary>
        /// The asset-load subscription. Each SetContent overwrites it, and OnDestroy disposes the
        /// latest one.
        /// </summary>
        private IDisposable _subscription;

        /// <summary>
        /// Only shows the briefing and never hides it. It does nothing without an active quest, or
        /// while the briefing is visible or still sliding out.
        /// </summary>
        public void SwitchBriefingVisibility()
        {
            if (QuestSystem.HasActiveQuest() && !this.IsBriefingVisible)
                this.ShowBriefing();
        }

        /// <summary>
        /// Records the NPC and pushes its sprite to the gameplay interface. If the opened interface
        /// is not a GameplayInterface, only SelectedNpc changes.
        /// </summary>
        public void SetNpcIcon(Npcs npc)
        {
            SelectedNpc = npc;

            // Pandiga's sprite is the default, so any Npcs value not listed in the switch shows
            // it.
            Sprite icon = _pandigaIcon;

            switch (npc)
            {
                case Npcs.Pandiga:
                    icon = _pandigaIcon;
                    break;
                case Npcs.Pcheluh:
                    icon = _pcheluhIcon;
                    break;
                case Npcs.Bird:
                    icon = _birdIcon;
                    break;
                case Npcs.Bat:
                    icon = _batIcon;
                    break;
                case Npcs.Lizard:
                    icon = _lizardIcon;
                    break;
                case Npcs.Lizard2:
                    icon = _lizard2Icon;
                    break;
                case Npcs.Lizard3:
                    icon = _lizard3Icon;
                    break;
                case Npcs.Lizard4:
                    icon = _lizard4Icon;
                    break;
                case Npcs.Harz:
                    icon = _harzIcon;
                    break;
                case Npcs.Harz2:
                    icon = _harz2Icon;
                    break;
                case Npcs.Harz3:
                    icon = _harz3Icon;
                    break;
                case Npcs.LittleBat:
                    icon = _littleBatIcon;
                    break;
                case Npcs.Beaver1:
                    icon = _beaver1Icon;
                    break;
                case Npcs.Beaver2:
                    icon = _beaver2Icon;
                    break;
                case Npcs.Bunny:
                    icon = _bunnyIcon;
                    break;
                case Npcs.Deer:
                    icon = _deerIcon;
                    break;
                case Npcs.Owl:
                    icon = _owlIcon;
                    break;
                case Npcs.Salmon:
                    icon = _salmonIcon;
                    break;
                case Npcs.Squirrel1:
                    icon = _squirrel1Icon;
                    break;
                case Npcs.Squirrel2:
                    icon = _squirrel2Icon;
                    break;
                case Npcs.Spider:
                    icon = _spiderIcon;
                    break;
                case Npcs.Vyushka:
                    icon = _vyushkaIcon;
                    break;
                case Npcs.Zaviruha:
                    icon = _zaviruhaIcon;
                    break;
                case Npcs.Wolf:
                    icon = _wolfIcon;
                    break;
                case Npcs.Bullfinch:
                    icon = _bullfinchIcon;
                    break;
                case Npcs.Poloz:
                    icon = _polozIcon;
                    break;
                case Npcs.Feofan:
                    icon = _feofanIcon;
                    break;
            }
            var gameplayInterface = UIController.OpenedInterface as GameplayInterface;

            if (gameplayInterface != null)
            {
                gameplayInterface.SetNpcIcon(icon);
            }
        }

        public override void Awake()
        {
            base.Awake();

            var briefingRt = _briefing.GetComponent<RectTransform>();
            _initialBreafingPosition = briefingRt.anchoredPosition;

            UIController.InterfaceLoadingStarted += UiControllerOnInterfaceLoadingStarted;
            // PlaySound returns early while either flag is true, so both flags are cleared when
            // the window wakes.
            UIController.IsMinigame = false;
            UIController.IsSceneLoading = false;
        }

        /// <summary>
        /// Removes itself first, so it runs once per Awake. It fades Quests to 0 over _fadeTime,
        /// then stops the bus and sets its volume back to 1 at once so later quest sounds can be
        /// heard.
        /// </summary>
        private void UiControllerOnInterfaceLoadingStarted(Interface iface)
        {
            UIController.InterfaceLoadingStarted -= UiControllerOnInterfaceLoadingStarted;
            DarkTonic.MasterAudio.MasterAudio.FadeBusToVolume("Quests", 0, _fadeTime, () =>
            {
                DarkTonic.MasterAudio.MasterAudio.StopBus("Quests");
                DarkTonic.MasterAudio.MasterAudio.FadeBusToVolume("Quests", 1, 0, null);
            });
        }

        public override void Open()
        {
            base.Open();
            GameModel.Play();
            // Open removes these handlers before adding them, so repeated opens never stack them;
            // OnDestroy removes both.
            UIController.MinigameLoaded -= Hide;
            UIController.InterfaceOpened -= UiControllerOnInterfaceOpened;
            UIController.MinigameLoaded += Hide;
            UIController.InterfaceOpened += UiControllerOnInterfaceOpened;
        }

        public void OnDestroy()
        {
            UIController.InterfaceOpened -= UiControllerOnInterfaceOpened;
            UIController.MinigameLoaded -= Hide;
            if (_subscription != null)
                _subscription.Dispose();
        }

        /// <summary>
        /// Calls Show(false) on this window whenever the opened interface is a
        /// BaseGameplayInterface; other interfaces are ignored.
        /// </summary>
        private void UiControllerOnInterfaceOpened(Interface i)
        {
            if (i is BaseGameplayInterface)
                this.Show(false);
        }

        /// <summary>
        /// Runs when the bundle request completes. Only content that carries a QuestWindowContent
        /// gets the key and an automatic briefing.
        /// </summary>
        protected override void ContentResourceLoaded()
        {
            base.ContentResourceLoaded();
            _questWindowContent = Content.GetComponent<QuestWindowContent>();
            if (_questWindowContent != null)
            {
                // A null or empty key is only logged; Init still receives it.
                if (_localizationKey.IsNullOrEmpty())
                {
                    Debug.LogWarning("_localizationKey is null or empty");
                }
                _questWindowContent.Init(_localizationKey);
                ShowBriefing();
            }
        }

        public event Action<NpcWindow> BriefingShowed;

        public event Action<NpcWindow> BriefingHided;

        public void ShowBriefing()
        {
            IsBriefingVisible = true;

            var briefingRt = _briefing.GetComponent<RectTransform>();
            // Slides the panel to y 0 over 0.5 seconds while the visible flag is already set.
            briefingRt.DOAnchorPosY(0, 0.5f);

            OnBriefingShowed();
            // A previous voice subscription is disposed and the bus is faded out over _fadeTime.
            // The new voice starts only in the fade's callback, so the old voice is stopped before
            // the new one begins.
            if (_subsctiptionToSound != null)
            {
                _subsctiptionToSound.Dispose();
                _subsctiptionToSound = null;
                DarkTonic.MasterAudio.MasterAudio.FadeBusToVolume("Quests", 0, _fadeTime, () =>
                {
                    DarkTonic.MasterAudio.MasterAudio.StopBus("Quests");
                    PlaySound();
                });
               
            }
            else
            {
                PlaySound();
            }
        }

        private void PlaySound()
        {
            // While a minigame or a scene is loading, nothing plays and no hide is scheduled, so
            // the briefing stays shown until HideBriefing is called from elsewhere.
            if (UIController.IsMinigame || UIController.IsSceneLoading)
            {
                return;
            }
            // HideBriefing leaves the bus at volume 0, so the volume is raised to 1 before
            // playing.
            DarkTonic.MasterAudio.MasterAudio.FadeBusToVolume("Quests", 1, 0, null);
            if (_questWindowContent != null)
            {
                // Subscribing starts the wait. The content's subject completes after ten seconds,
                // and DoOnCompleted then calls HideBriefing.
                this._subsctiptionToSound = _questWindowContent.PlaySound().DoOnCompleted(HideBriefing).Subscribe();
            }
            else
            {
                _waitAndHideBriefingCoroutine = StartCoroutine(WaitAndHideBriefing());
            }
        }

        private System.Collections.IEnumerator WaitAndHideBriefing()
        {
            yield return new UnityEngine.WaitForSeconds(6);
            this.HideBriefing();
        }

        public void HideBriefing()
        {
            // Only a shown briefing is hidden; a voice-over that ends while it is being subscribed
            // (no sound found) hides it as well.
            if (!IsBriefingVisible)
                return;
            // Stops the fallback timer when the hide comes from another path, such as the
            // voice-over completing.
            if (this._waitAndHideBriefingCoroutine != null)
            {
                StopCoroutine(_waitAndHideBriefingCoroutine);
            }
            
            // A fade time of 0 drops the volume at once before the bus stops; PlaySound restores
            // the volume later.
            DarkTonic.MasterAudio.MasterAudio.FadeBusToVolume("Quests", 0, 0, () =>
            {
                DarkTonic.MasterAudio.MasterAudio.StopBus("Quests");
            });

            var briefingRt = _briefing.GetComponent<RectTransform>();

            // BriefingHided fires only after the 0.5-second slide back, together with the flag
            // change.
            briefingRt.DOAnchorPosY(_initialBreafingPosition.y, 0.5f).OnComplete(() =>
            {
                IsBriefingVisible = false;
                OnBriefingHided();
            });
        }

        public void OnBriefingShowed()
        {
            // Raises the event through a local copy, so a handler removed in the meantime does not
            // lead to a null call.
            var handler = this.BriefingShowed;
            if(handler != null)
                handler(this);
        }

        private void OnBriefingHided()
        {
            var handler = this.BriefingHided;
            if(handler != null)
                handler(this);
        }

        /// <summary>
        /// Loads a content prefab without a localisation key. The key is cleared, so the loaded
        /// content gets null and ContentResourceLoaded logs a warning.
        /// </summary>
        public override void SetContent(string contentPrefabPath)
        {
            MonoBehaviour.print("Set content " + contentPrefabPath);
            Debug.Log("[NpcWindow]: Old dialog version");
            _localizationKey = null;
            var uiController = this.UIController as DRARITEC.DormeNo.UI.UIController;

            // The previous content object is destroyed before the new asset request starts.
            if (_questWindowContent != null)
                Destroy(_questWindowContent.gameObject);

            // Loads asynchronously from the quests UI bundle; ContentResourceLoaded runs when the
            // request's observable completes.
            _request = uiController.BundleQuestsUi.LoadAssetAsync<GameObject>(contentPrefabPath);
            _subscription = _request.AsObservable().DoOnCompleted(ContentResourceLoaded).Subscribe();
        }

        /// <summary>
        /// Follows the same load path as the one-argument overload, but keeps the given key for the
        /// content's Init.
        /// </summary>
        public override void SetContent(string contentPrefabPath, string localizationKey)
        {
            MonoBehaviour.print("Set content " + contentPrefabPath);
            _localizationKey = localizationKey;
            var uiController = this.UIController as DRARITEC.DormeNo.UI.UIController;

            if (_questWindowContent != null)
                Destroy(_questWindowContent.gameObject);

            _request = uiController.BundleQuestsUi.LoadAssetAsync<GameObject>(contentPrefabPath);
            _subscription = _request.AsObservable().DoOnCompleted(ContentResourceLoaded).Subscribe();

        }
    }
}
