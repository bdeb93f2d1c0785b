/*
 * Runs the in-game HUD: the active character icon, the quest NPC icon, the album and menu buttons,
 * and the routing of world object input to the objects themselves. Awake gathers child components
 * and the LocationView, and hooks into quest completion and each character falling asleep. Start
 * hooks character changes and pointer/drag input and starts two looping icon animation coroutines.
 * OnDestroy removes those subscriptions. The menu buttons share a Lock flag that ignores repeat
 * presses for about a second. The remaining public methods are debug actions for prefs, save data,
 * locations, the album and quests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DRARITEC.Album;
using DRARITEC.Interactivity.Character;
using DRARITEC.DormeNo.Data;
using DRARITEC.DormeNo.InAppPurchase;
using DRARITEC.DormeNo.Model;
using DRARITEC.DormeNo.Quest;
using DRARITEC.DormeNo.View;
using DRARITEC.Notifications;
using DRARITEC.UI;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace DRARITEC.DormeNo.UI
{
    public class GameplayInterface : BaseGameplayInterface
    {
        [Dependency]
        public NotificationManager NotificationManager { get; set; }

        [Dependency]
        public AlbumState AlbumState { get; set; }

        [Dependency]
        public QuestSystem QuestSystem { get; set; }

        [Dependency]
        public DRARITEC.Model.GameModel GameModel { get; set; }

        [Dependency]
        public IInAppPurchases InAppPurchases { get; set; }
        
        [Dependency]
        public GameSettings GameSettings { get; set; }

        [Dependency]
        public CharacterConfig CharacterConfig { get; set; }
        
        [SerializeField]
        private Image _npcBriefingIconImage;
        
        [SerializeField]
        private GameObject _changeCharacterButton;

        [SerializeField]
        private Image _activeCharacter;

        [SerializeField]
        private GameObject _debugButtonPanel;

        [SerializeField] private Animator _npcButtonAnimator;
        [SerializeField] private Animator _albumAnimator;
        
        /// <summary>
        /// Seconds between animation trigger attempts for the NPC button and the album button.
        /// </summary>
        [SerializeField] private float _npcAnimationOffset;
        [SerializeField] private float _albumAnimationOffset;
        [SerializeField] private float _characterIconAnimationOffset;

        [Dependency]
        
        public PurchaseProcessor PurchaseProcessor { private get; set; }
        [Dependency]
        
        public OfferController OfferController { private get; set; }
        
        public GameObject DiscountOfferGo;
        
        /// <summary>
        /// Button found above the NPC icon image in Awake; it can be null, so every show/hide
        /// method checks it first.
        /// </summary>
        private Button _npcButton;

        public Animator AlbumButtonAnimator
        {
            get { return _albumAnimator; }
        }


        /// <summary>
        /// Latch that makes the debug panel toggle once per key press or multi-touch instead of on
        /// every frame the input is held.
        /// </summary>
        private bool _isDebugPanelShowed;
        private IObjectsInteractionInupt _objInteractionInput;
        private LocationView _locationView;
        private ConfimWindow _confimWin;

        public NpcWindow NpcWindow { get; private set; }

        private bool _lock = false;
        /// <summary>
        /// Setting true starts a one-second UniRx timer that resets _lock to false; AddTo ties the
        /// timer to this gameObject so it is disposed on destroy. Setting false does not cancel a
        /// pending timer, and each true starts its own timer: locking at 0 s and again at 0.5 s
        /// still unlocks at 1 s, when the first timer fires.
        /// </summary>
        public bool  Lock
        {
            get 
            {
                return _lock;
            }
            set
            {
                if (value)
                {
                    Observable.Timer(TimeSpan.FromSeconds(1))
                        .Subscribe(_ =>
                        {
                            _lock = false;
                        })
                        .AddTo(gameObject);
                }
                  
                _lock = value;
            }
        }
        /// <summary>
        /// Ignores the base value and searches the location's character views for the one whose
        /// model is active. It returns null when none is active, and SingleOrDefault throws
        /// InvalidOperationException when more than one is.
        /// </summary>
        public override PlayerAgent PlayerAgent
        {
            get
            {
                GameModel.CheckForMultipleActiveCharacters();
                var view = _locationView.Characters
                    .SingleOrDefault(cv => cv.Model.IsActive);
                if (view == null)
                {
                    return null;
                }

                return view.GetComponent<PlayerAgent>();
            }

            // Writes only to the base property; the getter above never reads it back.
            set { base.PlayerAgent = value; }
        }

        /// <summary>
        /// Passing false shows the NPC button again.
        /// </summary>
        public void HideNpcIcon(bool isHide)
        {
            if (_npcButton != null)
                _npcButton.gameObject.SetActive(!isHide);
        }

        public void HideNpcIcon()
        {
            if (_npcButton != null)
                _npcButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// The icon image is always shown and given the sprite, even when no parent Button was
        /// found.
        /// </summary>
        public void SetNpcIcon(Sprite icon)
        {
            if (_npcButton != null)
                _npcButton.gameObject.SetActive(true);
            _npcBriefingIconImage.gameObject.SetActive(true);
            _npcBriefingIconImage.sprite = icon;
        }

        public override void Awake()
        {
            base.Awake();
            _objInteractionInput = GetComponentInChildren<IObjectsInteractionInupt>();
            _locationView = FindObjectOfType<LocationView>();
            NpcWindow = GetComponentInChildren<NpcWindow>();
            
            _npcButton =
                _npcBriefingIconImage.GetComponentInParent<Button>(); //We don't want to hide NpcIcon itself.

            // When the current location's quests are already complete the icon is hidden at once.
            // Otherwise the handler is subscribed, and it unsubscribes itself, so it fires only
            // once.
            if (QuestSystem.IsAllQuestsCompleted(GameModel.CurrentLocation))
            {
                HideNpcIcon();
            }
            else
            {
                QuestSystem.QuestSequenceCompleted += QuestSystemOnQuestSequenceCompleted;
            }

            // Subscribes only the characters present at Awake.
            GameModel.GameState.Characters.ForEach(_char => { _char.FallenAsleep += CharacterModelFallenAsleep; });

            // If the last opened window is a RewardWindow when the HUD wakes, it is closed and UI
            // input is unblocked.
            if (this.UIController.LastOpenedWindow != null &&
                this.UIController.LastOpenedWindow is RewardWindow)
            {
                this.UIController.LastOpenedWindow.Close();
                this.UIController.BlockInput(false);
            }
        }

        private void QuestSystemOnQuestSequenceCompleted()
        {
            QuestSystem.QuestSequenceCompleted -= QuestSystemOnQuestSequenceCompleted;
            HideNpcIcon();
        }

        public override void Start()
        {
            base.Start();
            // The icon is set here only when an active character already exists; later switches
            // arrive through CharacterChanged.
            if (GameModel.ActiveCharacter != null)
                ChangeCharacterImage(GameModel.ActiveCharacter.CharacterType);

            GameModel.CharacterChanged += ChangeCharacter;

            _objInteractionInput.ObjectPress += WorldObjectPress;
            _objInteractionInput.ObjectRelease += WorldObjectRelease;
            _objInteractionInput.ObjectDragStarted += WorldObjectDragStart;
            _objInteractionInput.ObjectDragged += WorldObjectDragged;
            _objInteractionInput.ObjectDropped += WorldObjectDropped;
            _objInteractionInput.ObjectPointerExit += WorldObjectPointerExit;
            // Only the presence of the "TreeIsFallen" key is checked, not its value.
            if (PlayerPrefs.HasKey("TreeIsFallen"))
            {
                GetComponent<Animator>().SetBool("AlbumButton", true);
                GetComponent<Animator>().SetBool("CharacterButton", true);
            }

            StartCoroutine(NpcIconAnimationCoroutine());
            StartCoroutine(AlbumIconAnimationCoroutine());

            // Moving the HUD to first sibling makes it draw behind its sibling UI. This is
            // repeated after 0.2 real seconds, which Time.timeScale does not affect, so the HUD
            // goes back to the bottom if another sibling took first place in the meantime.
            gameObject.transform.SetAsFirstSibling();

            StartCoroutine(WaitAndSetInterfaceAsFirst());
        }

        private IEnumerator WaitAndSetInterfaceAsFirst()
        {
            yield return new WaitForSecondsRealtime(0.2f);
            gameObject.transform.SetAsFirstSibling();
        }

        /// <summary>
        /// Waits first and then fires "show", so the first trigger comes one offset after Start. A
        /// missing sprite, or one whose name contains "NULL", counts as no icon and fires no
        /// trigger. WaitForSeconds uses scaled time.
        /// </summary>
        private IEnumerator NpcIconAnimationCoroutine()
        {
            while (true)
            {
                yield return new WaitForSeconds(_npcAnimationOffset);
                if (_npcBriefingIconImage.sprite != null && !_npcBriefingIconImage.sprite.name.Contains("NULL"))
                {
                    _npcButtonAnimator.SetTrigger("show");
                }
            }
        }

        /// <summary>
        /// Unlike the NPC loop, this fires before waiting, so an unopened chest triggers the album
        /// animation immediately on Start.
        /// </summary>
        private IEnumerator AlbumIconAnimationCoroutine()
        {
            while (true)
            {
                if (AlbumState.UnopenedChestsCount > 0)
                {
                    _albumAnimator.SetTrigger("show");
                }
                yield return new WaitForSeconds(_albumAnimationOffset);
            }
        }

        /// <summary>
        /// Briefing is hidden both before and after MotherCalling opens. Then the sleeping
        /// character is handed to that window.
        /// </summary>
        private void CharacterModelFallenAsleep(CharacterModel character)
        {
            NpcWindow.HideBriefing();
            this.UIController.CloseAllWindows();
            var win = this.UIController.OpenWindow("MotherCalling") as MotherCallingWindow;
            NpcWindow.HideBriefing();
            win.SetCharacter(character);
        }

        private void ChangeCharacter(CharacterType oldCharacter, CharacterType newCharacter)
        {
            ChangeCharacterImage(newCharacter);
        }

        public void SwitchQuestDescriptionVisibility()
        {
            NpcWindow.SwitchBriefingVisibility();
        }

        /// <summary>
        /// Uses the first config entry for the character; if none exists, the current sprite is
        /// kept.
        /// </summary>
        private void ChangeCharacterImage(CharacterType character)
        {
            var characterImageInfo = CharacterConfig.CharactersImageInfo.FirstOrDefault(x => x.CharacterType == character);

            if(characterImageInfo != null)
            {
                _activeCharacter.sprite = characterImageInfo.ActiveHUDIcon;
            }
        }

        /// <summary>
        /// An object can match both types; its click action then runs before its press action.
        /// </summary>
        private void WorldObjectPress(UserInputInteractiveObject obj)
        {
            UserInputClickInteractiveObject clickObj = obj as UserInputClickInteractiveObject;

            if(clickObj != null)
            {
                clickObj.ClickInteractiveObject();
            }

            UserInputReleaseInteractiveObject releaseObj = obj as UserInputReleaseInteractiveObject;

            if(releaseObj != null)
            {
                releaseObj.PressInteractiveObject();
            }
        }
        
        private void WorldObjectRelease(UserInputInteractiveObject userInputInteractiveObject)
        {
            UserInputReleaseInteractiveObject releaseObject = userInputInteractiveObject as UserInputReleaseInteractiveObject;

            if(releaseObject != null)
            {
                releaseObject.ReleaseInteractiveObject();
            }
        }

        private void WorldObjectDragStart(UserInputDragInteractiveObject obj)
        {
            UserInputDragInteractiveObject dragObj = obj as UserInputDragInteractiveObject;

            if(dragObj != null)
            {
                dragObj.OnDragStarted();
            }
        }

        /// <summary>
        /// Drag, drop and pointer-exit events are forwarded to the object without any type check.
        /// </summary>
        private void WorldObjectDragged(UserInputDragInteractiveObject userInputDragInteractiveObject, Vector2 screenPos, bool isDragging)
        {
            userInputDragInteractiveObject.OnDragged(screenPos, isDragging);
        }

        private void WorldObjectDropped(UserInputDragInteractiveObject droppedObject, UserInputInteractiveObject dorppedOn)
        {
            droppedObject.OnDropped(dorppedOn);
        }

        private void WorldObjectPointerExit(UserInputInteractiveObject interactiveObject)
        {
            interactiveObject.OnPointerExit();
        }

        /// <summary>
        /// Mirrors the subscriptions made in Awake and Start. Removing QuestSequenceCompleted is
        /// harmless when the handler already unsubscribed itself, because removing an absent
        /// delegate does nothing.
        /// </summary>
        public void OnDestroy()
        {   
            foreach(CharacterModel _char in GameModel.GameState.Characters)
            {
                _char.FallenAsleep -= CharacterModelFallenAsleep;
            }

            GameModel.CharacterChanged -= ChangeCharacter;

            QuestSystem.QuestSequenceCompleted -= QuestSystemOnQuestSequenceCompleted;

            _objInteractionInput.ObjectPress -= WorldObjectPress;
            _objInteractionInput.ObjectRelease -= WorldObjectRelease;
            _objInteractionInput.ObjectDragStarted -= WorldObjectDragStart;
            _objInteractionInput.ObjectDragged -= WorldObjectDragged;
            _objInteractionInput.ObjectDropped -= WorldObjectDropped;

            NpcWindow.HideBriefing();

            StopAllCoroutines();
        }

        /// <summary>
        /// Lock makes a second press within a second do nothing, so the window is not opened twice;
        /// the album and map buttons below use the same guard.
        /// </summary>
        public void SelectNewCaharcter()
        {
            if (Lock)
                return;
            Lock = true;
            this.UIController.OpenWindow("SelectCharacterWindowCarousel");
        }

        public void ButtonMapClicked()
        {
            if (Lock)
                return;
            Lock = true;
            this.UIController.OpenWindow("MapWindow");
        }

        public void ButtonAlbumClicked()
        {
            if (Lock)
                return;
            Lock = true;
            this.UIController.OpenAlbum();
        }

        /// <summary>
        /// Not guarded by Lock, so repeat presses each reach ShowWithParentControl.
        /// </summary>
        public void ButtonSettingsClicked()
        {
            this.UIController.ShowWithParentControl("SettingsWindow");
        }

        public void ClearPrefs()
        {
            // The no-save flag is set before prefs are cleared and the application quits.
            GameMain.DontSaveOnQuit = true;
            GameMain.ClearPlayerPrefs();
            UnityEngine.Application.Quit();
        }
        
        /// <summary>
        /// Recursively deletes the whole persistentDataPath directory and then quits. An empty path
        /// or a missing directory only logs an error. Directory.Delete throws IOException if a file
        /// in the tree cannot be removed.
        /// </summary>
        public void ClearPersistent()
        {
            var dataPath = UnityEngine.Application.persistentDataPath;
            
            if(string.IsNullOrEmpty(dataPath))
            {
                Debug.LogError("Path " + dataPath + " is empty");
                return;
            }

            var dir = new DirectoryInfo(dataPath);

            if(dir.Exists)
            {
                System.IO.Directory.Delete(dataPath, true);
                UnityEngine.Application.Quit();
            }
            else
            {
                Debug.LogError("Data storage " + dataPath + " doesn't exists!");
            }
        }

        public void DebugBuy()
        {
            InAppPurchases.IsDebugBuy = true;
        }
        
        /// <summary>
        /// Works only in development builds. Holding the back-quote key or three or more touches
        /// toggles the panel once; it cannot toggle again until a frame arrives with neither.
        /// </summary>
        private void CustomActiveDebug()
        {
            if(Debug.isDebugBuild)
            {
                if(Input.GetKeyDown(KeyCode.BackQuote) || Input.touchCount >= 3)
                {
                    if(!_isDebugPanelShowed)
                    {
                        _debugButtonPanel.SetActive(!_debugButtonPanel.activeSelf);
                        _isDebugPanelShowed = true;
                    }
                }
                else
                {
                    _isDebugPanelShowed = false;
                }
            }

        }

        public void ShowDebugButtons(GameObject go)
        {
            go.SetActive(!go.activeSelf);
        }

        public void GoToLocation(string loc)
        {
            // Enum.Parse throws ArgumentException when the string is not a Locations name.
            var targetLocation = (Locations)Enum.Parse(typeof(Locations), loc);
            // When several portals lead to the same location, the last one's position is used.
            var targetPosition = GameSettings.PortalsSettings.LastOrDefault(p => p.Location == targetLocation).Position;
            // The active character's model is moved before the location scene is loaded.
            GameModel.ActiveCharacter.ChangeLocation(targetLocation, targetPosition);
            
            this.UIController.LoadLocation(loc);
        }
        
        public void ShowDebugMinigameWin()
        {
            this.UIController.OpenWindow("DebugMiniGameWin");
        }

        /// <summary>
        /// Debug shortcuts that set album flags or fill it outright.
        /// </summary>
        public void AddCubaDebug()
        {
            AlbumState.IsFilled = true;
        }

        public void AddKinoDebug()
        {
            AlbumState.IsFilledForKino = true;
        }
        
        public void TakeAllStickers()
        {
            AlbumState.Fill();
        }
        
        public void DebugUnlockDiscountOffer()
        {
            OfferController.DebugDiscountUnlock();
        }

        public void DebugCompleteQuestLineForCurrentLocation()
        {
            QuestSystem.ForceCompleteCurrentQuestLine();
        }
    }
}
