/*
 * Defines inspector pairs that link locations and characters to map RectTransforms, and the world
 * map window that uses them. On enable the window marks the active character's location with its
 * sprite, enables a location button only if QuestSystem reports that location visited, shows
 * clouds over unvisited locations and shows chests where quests are still incomplete. Tapping a
 * location closes the map if that scene is already active. Otherwise, if the location is visited,
 * it blocks input and hands travel to the GameplayInterface. Update handles a two-finger pinch
 * that scales the map between minScale and maxScale. Close and the settings button share a
 * half-second guard against repeated clicks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRARITEC.Generic.Monads;
using DRARITEC.DormeNo.BLL.Service;
using DRARITEC.DormeNo.Data;
using DRARITEC.DormeNo.Model;
using DRARITEC.DormeNo.Quest;
using DRARITEC.DormeNo.UI;
using DRARITEC.Model;
using DRARITEC.UI;
using Newtonsoft.Json;
using UniRx;
using UnityDI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;

namespace DRARITEC.DormeNo.UI
{
    /// <summary>
    /// Links a Locations value to its RectTransform on the map. UpdateButtons also reads the
    /// ButtonListener from that transform.
    /// </summary>
    [Serializable]
    public class LocationInfo
    {
        public Locations LocName;
        public RectTransform LocTransform;
    }
    /// <summary>
    /// Links a character type to its mark on the map, which ChangeMarkTransform moves and
    /// UnZoomCharacters rescales.
    /// </summary>
    [Serializable]
    public class CharacterInfo
    {
        public CharacterType CharacterType;
        public RectTransform CharacterTransform;
    }

    public class MapWindow : Window
    {
        [SerializeField]
        private RectTransform _mapTransform;

        [SerializeField]
        private LocationInfo[] _locationInfo;

        [SerializeField]
        private CharacterInfo[] _characterInfo;

        [SerializeField]
        private Sprite _leo;

        [SerializeField]
        private Sprite _tig;

        [SerializeField]
        private Sprite _mila;

        [SerializeField]
        private Sprite _yara;

        [SerializeField]
        private Sprite _kuba;

        [SerializeField]
        private Sprite _kino;

        [SerializeField]
        private Sprite _martik;

        [SerializeField]
        private Sprite _willy;

        [SerializeField]
        private Image _gladeHero;

        [SerializeField]
        private Image _caveHero;

        [SerializeField]
        private Image _cliffsHero;

        [SerializeField]
        private Image _rocksHero;

        [SerializeField]
        private Image _forestHero;

        [SerializeField]
        private Image _winterHero;

        [SerializeField]
        private Image _swampHero;

        [SerializeField]
        private RectTransform _gladeChest;

        [SerializeField]
        private RectTransform _caveChest;

        [SerializeField]
        private RectTransform _cliffsChest;

        [SerializeField]
        private RectTransform _rocksChest;

        [SerializeField]
        private RectTransform _forestChest;

        [SerializeField]
        private RectTransform _winterChest;

        [SerializeField]
        private RectTransform _swampChest;

        [SerializeField]
        private RectTransform _cliffsClouds;

        [SerializeField]
        private RectTransform _caveClouds;

        [SerializeField]
        private RectTransform _forestClouds;

        [SerializeField]
        private RectTransform _rocksClouds;

        [SerializeField]
        private RectTransform _winterClouds;

        [SerializeField]
        private RectTransform _swampClouds;

        /// <summary>
        /// Filled at runtime by UpdateButtons and keyed by location so OnEnable can enable or
        /// disable each button.
        /// </summary>
        [SerializeField]
        private Dictionary<Locations, ButtonListener> _buttons = new Dictionary<Locations, ButtonListener>();

        private float _distance;
        /// <summary>
        /// Distance between the two fingers on the previous pinch frame. Zero means that no pinch
        /// is in progress.
        /// </summary>
        private float oldTouchDistance;

        private bool _isLocked;
        private bool alreadyClick;
        private bool _isGoingToLocation;

        public float scaleFactor = 0.5f;
        /// <summary>
        /// minScale and maxScale are the inclusive bounds that Zoom clamps mapZoom to.
        /// </summary>
        public float minScale = 1f;
        public float maxScale = 4f;
        /// <summary>
        /// Current map scale. It builds up across pinch frames and is written to
        /// _mapTransform.localScale.
        /// </summary>
        private float mapZoom = 1f;

        public float minDrag = 1f;
        public float maxDrag = 4f;

        [Dependency]
        public SceneController SceneController { get; set; }

        [Dependency]
        public LocBounds LocBounds { get; set; }

        [Dependency]
        public QuestSystem QuestSystem { get; set; }

        public override void Awake()
        {
            base.Awake();
        }

        /// <summary>
        /// Entries whose transform has no ButtonListener are skipped. If two entries share a
        /// LocName, the later one replaces the earlier one.
        /// </summary>
        private void UpdateButtons()
        {
            _locationInfo.ForEach(info =>
            {
                var button = info.LocTransform.GetComponent<ButtonListener>();
                if (button != null)
                {
                    if(!_buttons.ContainsKey(info.LocName))
                        _buttons.Add(info.LocName, button);
                    else
                        _buttons[info.LocName] = button;
                }
            });
        }

        public void OnEnable()
        {
            SetMarks();
            var allRoads = Enum.GetValues(typeof (Locations)).Cast<Locations>().ToList();
            // The map is rebuilt only when the button count differs from the number of Locations
            // members. If some location has no ButtonListener, the counts never match, and the map
            // is rebuilt on every enable.
            if (_buttons.Keys.Count != allRoads.Count)
            {
                UpdateButtons();
            }

            allRoads.ForEach(_enum =>
            {
                // Only visited locations can be travelled to, so only their buttons respond.
                if (_buttons.ContainsKey(_enum))
                    _buttons[_enum].enabled = QuestSystem.IsLocationVisited(_enum);
            });
            // Clouds cover each location that has not been visited. Glade has no cloud object.
            _forestClouds.gameObject.SetActive(!QuestSystem.IsLocationVisited(Locations.LOC_Forest));
            _cliffsClouds.gameObject.SetActive(!QuestSystem.IsLocationVisited(Locations.LOC_Cliffs));
            _rocksClouds.gameObject.SetActive(!QuestSystem.IsLocationVisited(Locations.LOC_Hills));
            _caveClouds.gameObject.SetActive(!QuestSystem.IsLocationVisited(Locations.LOC_Cave2));
            _winterClouds.gameObject.SetActive(!QuestSystem.IsLocationVisited(Locations.LOC_Winter));
            _swampClouds.gameObject.SetActive(!QuestSystem.IsLocationVisited(Locations.LOC_Swamp));
            // A chest stays visible while its location still has quests that are not completed.
            _gladeChest.gameObject.SetActive(!QuestSystem.IsAllQuestsCompleted(Locations.LOC_Glade));
            _cliffsChest.gameObject.SetActive(!QuestSystem.IsAllQuestsCompleted(Locations.LOC_Cliffs));
            _caveChest.gameObject.SetActive(!QuestSystem.IsAllQuestsCompleted(Locations.LOC_Cave2));
            _rocksChest.gameObject.SetActive(!QuestSystem.IsAllQuestsCompleted(Locations.LOC_Hills));
            _forestChest.gameObject.SetActive(!QuestSystem.IsAllQuestsCompleted(Locations.LOC_Forest));
            _winterChest.gameObject.SetActive(!QuestSystem.IsAllQuestsCompleted(Locations.LOC_Winter));
            _swampChest.gameObject.SetActive(!QuestSystem.IsAllQuestsCompleted(Locations.LOC_Swamp));
        }

        /// <summary>
        /// locName is first compared with the active scene's name and then parsed as a Locations
        /// member. A string that is neither the current scene nor a Locations name makes Enum.Parse
        /// throw.
        /// </summary>
        public void GoToLocation(string locName)
        {
            _isLocked = true;
            // After this window has started a trip, later taps stop here. Nothing in this class
            // sets the flag back to false.
            if (_isGoingToLocation)
                return;

            if (SceneManager.GetActiveScene().name == locName)
            {
                Close();
                return;
            }
            var tmpLoc = (Locations)Enum.Parse(typeof(Locations), locName);
            var isOpenedRoad = QuestSystem.IsLocationVisited(tmpLoc);
            if (isOpenedRoad)
            {
                UIController.BlockInput(true);
                // Travel is handed to the opened interface, which is expected to be a
                // GameplayInterface at this point.
                var gameplayInterface = UIController.OpenedInterface as GameplayInterface;
                gameplayInterface.GoToLocation(locName);
                _isGoingToLocation = true;
                SetMarks();
                Close();
            }
        }

        /// <summary>
        /// Moving this window to last sibling draws it above the other children of its parent.
        /// </summary>
        private void UIControllerWindowOpened(Window wnd)
        {
            transform.SetAsLastSibling();
        }

        public void GoToSettings()
        {
            if (_isLocked)
                return;
            if (alreadyClick)
                return;
            UpdateDubleClick();
            UIController.ShowWithParentControl("SettingsWindow");
        }

        /// <summary>
        /// Sets alreadyClick and clears it 0.5 s later through a UniRx timer. AddTo ties the
        /// subscription to this gameObject.
        /// </summary>
        private void UpdateDubleClick()
        {
            alreadyClick = true;
            Observable.Timer(TimeSpan.FromSeconds(0.5))
                .Subscribe(_ => alreadyClick = false).AddTo(gameObject);
        }

        /// <summary>
        /// A Close within half a second of a previous Close or settings click is ignored. A Close
        /// that succeeds also locks the settings button.
        /// </summary>
        public override void Close()
        {
            if (alreadyClick)
                return;
            UpdateDubleClick();
            _isLocked = true;
            base.Close();
        }

        /// <summary>
        /// Only the first two touches are used. When fewer than two remain, the distance resets so
        /// the next pinch starts from its own first frame and does not jump.
        /// </summary>
        public void Update()
        {
            if (Input.touchCount >= 2)
            {
                Zoom(Input.GetTouch(0), Input.GetTouch(1));
            }
            else
            {
                oldTouchDistance = 0;
            }
        }

        /// <summary>
        /// On the first frame of a pinch this only records the finger distance. On later frames
        /// mapZoom is multiplied by new / old distance. For example, old 200 px, new 250 px and
        /// zoom 1 give 1 / (200 / 250) = 1.25, which is then clamped to [minScale, maxScale].
        /// </summary>
        private void Zoom(Touch touchZero, Touch touchOne)
        {
            var maxDis = (touchZero.position - touchOne.position).magnitude;
            if (oldTouchDistance != 0)
            {
                mapZoom /= (oldTouchDistance/maxDis);
                mapZoom = Clamp(mapZoom, minScale, maxScale);
                _mapTransform.localScale = Vector3.one * mapZoom;

                oldTouchDistance = maxDis;
            }
            else
            {
                oldTouchDistance = maxDis;
            }
        }

        /// <summary>
        /// Returns min for values below min and max for values above max. For example, Clamp(5, 1,
        /// 4) is 4.
        /// </summary>
        public static float Clamp(float value, float min, float max)
        {
            return (value < min) ? min : (value > max) ? max : value;
        }

        /// <summary>
        /// Divides each mark's current scale, so repeated calls compound. Two calls at zoom 2 take
        /// a scale of 1 to 0.25.
        /// </summary>
        private void UnZoomCharacters(float mapZoom)
        {
            foreach (var character in _characterInfo)
            {
                var charTransform = character.CharacterTransform;
                charTransform.localScale = charTransform.localScale / mapZoom;
            }
        }

        /// <summary>
        /// Hides all seven hero images, then shows the one for the active character's location
        /// using that character's sprite. Character types not listed keep the _leo sprite. A
        /// location outside these seven shows no mark.
        /// </summary>
        private void SetMarks()
        {
            var mainCharacter = GameModel.ActiveCharacter;
            _gladeHero.gameObject.SetActive(false);
            _forestHero.gameObject.SetActive(false);
            _caveHero.gameObject.SetActive(false);
            _rocksHero.gameObject.SetActive(false);
            _cliffsHero.gameObject.SetActive(false);
            _winterHero.gameObject.SetActive(false);
            _swampHero.gameObject.SetActive(false);
            var tmpSprite = _leo;
            switch (mainCharacter.CharacterType)
            {
                case CharacterType.Tig:
                    tmpSprite = _tig;
                    break;
                case CharacterType.Mila:
                    tmpSprite = _mila;
                    break;
                case CharacterType.Yara:
                    tmpSprite = _yara;
                    break;
                case CharacterType.Kuba:
                    tmpSprite = _kuba;
                    break;
                case CharacterType.Kino:
                    tmpSprite = _kino;
                    break;
                case CharacterType.Martik:
                    tmpSprite = _martik;
                    break;
                case CharacterType.Willy:
                    tmpSprite = _willy;
                    break;
            }
            switch (mainCharacter.Location)
            {
                case Locations.LOC_Glade:
                    _gladeHero.gameObject.SetActive(true);
                    _gladeHero.sprite = tmpSprite;
                    break;
                case Locations.LOC_Cliffs:
                    _cliffsHero.gameObject.SetActive(true);
                    _cliffsHero.sprite = tmpSprite;
                    break;
                case Locations.LOC_Cave2:
                    _caveHero.gameObject.SetActive(true);
                    _caveHero.sprite = tmpSprite;
                    break;
                case Locations.LOC_Hills:
                    _rocksHero.gameObject.SetActive(true);
                    _rocksHero.sprite = tmpSprite;
                    break;
                case Locations.LOC_Forest:
                    _forestHero.gameObject.SetActive(true);
                    _forestHero.sprite = tmpSprite;
                    break;
                case Locations.LOC_Winter:
                    _winterHero.gameObject.SetActive(true);
                    _winterHero.sprite = tmpSprite;
                    break;
                case Locations.LOC_Swamp:
                    _swampHero.gameObject.SetActive(true);
                    _swampHero.sprite = tmpSprite;
                    break;
            }
        }

        /// <summary>
        /// Turns the world position into bounds-relative units: (position - center) / extents on
        /// each axis. Inside the bounds each axis lies in -1..1. For example, center x 10, extents
        /// x 5 and position x 12.5 give 0.5.
        /// </summary>
        private Vector3 CalculateMatkPosition(CharacterModel character)
        {
            var locBound = LocBounds.ReadLocBoundByName(character.Location.ToString());
            var position = character.Position;
            var diffFromCenter = position - locBound.Bounds.center;
            var absExtents = new Vector3(diffFromCenter.x / locBound.Bounds.extents.x, diffFromCenter.y / locBound.Bounds.extents.y, diffFromCenter.z / locBound.Bounds.extents.z);
            return absExtents;
        }

        /// <summary>
        /// Reparents the character's mark under its location's transform. The normalized x and z
        /// are then placed as half-width and half-height offsets, so world z becomes map y. For
        /// example, 0.5 on a 200 px wide rect gives x = 50.
        /// </summary>
        private void ChangeMarkTransform(CharacterModel character)
        {
            var currentLocation = _locationInfo.FirstOrDefault(x => x.LocName == character.Location);
            var mapMark = CalculateMatkPosition(character);
            var characterTransform = _characterInfo.FirstOrDefault(x => x.CharacterType == character.CharacterType).CharacterTransform;
            characterTransform.SetParent(currentLocation.LocTransform);
            characterTransform.anchoredPosition = new Vector2(mapMark.x * currentLocation.LocTransform.rect.width / 2f, mapMark.z * currentLocation.LocTransform.rect.height / 2f);
        }
    }
}
