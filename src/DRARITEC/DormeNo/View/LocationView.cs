/*
 * Runs one location scene. It spawns a view for every character prefab, spawns the idle characters
 * on their home points, and handles character swaps. On a swap or after a character falls asleep,
 * the old character walks about five units away on the NavMesh and hides. The new one appears
 * where the old one stood, or walks back to that spot, while touch input and camera following are
 * turned off. _previousCharacterPositon and IsStartChangingCharacter carry this state from the
 * run-away step to CharacterChanged. Awake must run before Start, because Start and the swap
 * handlers use the Characters list and the rest points that Awake fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using DRARITEC.Audio;
using DRARITEC.DormeNo.Data;
using DRARITEC.DormeNo.InAppPurchase;
using DRARITEC.DormeNo.Model;
using DRARITEC.DormeNo.UI;
using DRARITEC.DormeNo.View;
using DRARITEC.Model;
using DRARITEC.UI;
using DRARITEC.UserInput;
using UniRx;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

namespace DRARITEC.DormeNo.View
{
    public class LocationView : SceneObject
    {
        [SerializeField]
        private ShaderVariantCollection _variants;

        private TouchGameInput _userInput;

        [Dependency]
        public PrefabManager PrefabManager
        {
            get;
            set;
        }

        [Dependency]
        public QualityManager QualityManager
        {
            get;
            set;
        }

        [Dependency]
        public RestPointController RestPointController
        {
            get;
            set;
        }

        [Dependency]
        public BaseUiController UIController
        {
            get;
            set;
        }

        [Dependency]
        public GameModel GameModel
        {
            get;
            set;
        }

        [Dependency]
        public LocLightPowerConfig LocLightPowerConfig
        {
            get;
            set;
        }

        public List<CharacterView> Characters
        {
            get;
            private set;
        }

        /// <summary>
        /// Rest points are found by scene search in Awake when none are already set. Each one is
        /// matched to a character by its Character type.
        /// </summary>
        private HomePosition[] _restPoints;

        /// <summary>
        /// Holds only the latest sleep timer. An earlier one stays tied to the game object through
        /// AddTo.
        /// </summary>
        private IDisposable _timer;

        /// <summary>
        /// Set when a character starts running away. It is the spot the incoming character is
        /// placed near or walks to.
        /// </summary>
        private Vector3 _previousCharacterPositon;

        [Dependency]
        public IInAppPurchases InAppPurchases
        {
            get;
            set;
        }

        [Dependency]
        public Camera Camera { get; set; }

        public CharacterView ActiveCharacterView
        {
            get
            {
                // Returns null when no character model is active.
                return Characters.FirstOrDefault(cha => cha.Model.IsActive);
            }
        }

        public override void Awake()
        {
            if (_restPoints == null || _restPoints.Length == 0)
            {
                _restPoints = FindObjectsOfType<HomePosition>();
            }

            base.Awake();

            // The active scene name must exactly match a Locations member name, or Enum.Parse
            // throws and the rest of Awake is skipped.
            GameModel.CurrentLocation = (Locations)Enum.Parse(typeof(Locations), SceneManager.GetActiveScene().name);

            Characters = new List<CharacterView>();

            foreach (var character in PrefabManager.CharactersPrefabs)
            {
                var ch = Instantiate(character);
                Characters.Add(ch);

                // This runs before Init and needs GameModel.CurrentLocation, which was set just
                // above.
                ChangeMaterialLightPower(ch.gameObject);

                ch.Init();

                ch.Model.FallenAsleep += CharacterFallenAsleep;
            }

            // Location effects are added only when graphics quality is not low. A missing effect
            // is logged and otherwise ignored.
            if (!QualityManager.IsLowGraphicsQuality)
            {
                var locationFx = QualityManager.GetFxGameObjectByLocation(GameModel.CurrentLocation);
                if (locationFx == null)
                {
                    Debug.LogWarning("FX fo location " + GameModel.CurrentLocation + " is null");
                }
                else
                {
                    Instantiate(locationFx);
                }
            }

            GameModel.CharacterChanging += CharacterChanging;
            GameModel.CharacterChanged += CharacterChanged;
        }

        public void Start()
        {
            UIController.InterfaceLoadingStarted += UiControllerOnInterfaceLoadingStarted;

            if (_variants != null && !_variants.isWarmedUp)
            {
                _variants.WarmUp();
            }

            // GameModel.Play here pairs with GameModel.Pause in OnDestroy.
            GameModel.Play();

            WaitForLocationInit();

            if (SceneManager.GetActiveScene().name == Locations.LOC_Winter.ToString())
            {
                // The key is the enum name plus "_Visited", for example "LOC_Winter_Visited", set
                // to 1.
                PlayerPrefs.SetInt(Locations.LOC_Winter + "_Visited", 1);
            }

            if (SceneManager.GetActiveScene().name == Locations.LOC_Swamp.ToString())
            {
                PlayerPrefs.SetInt(Locations.LOC_Swamp + "_Visited", 1);
            }
            
            SetShadows();
        }

        private void WaitForLocationInit()
        {
            // Only characters that are awake, enabled and not the active one go to their home
            // points.
            var charactersList = Characters.Where(x => !x.Model.IsSleeping && x.Model.IsEnabled && !x.Model.IsActive).ToList();

            foreach (var restPoint in _restPoints)
            {
                // Obstacles are switched off on every rest point before spawning.
                // ChagnePointObstacle later toggles them one at a time.
                restPoint.GetComponent<NavMeshObstacle>().enabled = false;
            }

            RestPointController.SpawnCharactersOnHomePostitions(_restPoints, charactersList);
        }

        private void UiControllerOnInterfaceLoadingStarted(Interface iface)
        {
            // The handler removes itself first, so the characters are deinitialised only on the
            // first interface load.
            UIController.InterfaceLoadingStarted -= UiControllerOnInterfaceLoadingStarted;

            foreach (var ch in Characters)
            {
                ch.Deinit();
            }
        }

        private void ChangeMaterialLightPower(GameObject character)
        {
            // When the current location has no light entry, the character material is left
            // unchanged.
            var lightConfig = LocLightPowerConfig.LocationLightList.FirstOrDefault(x=>x.LocationName == GameModel.CurrentLocation);
            if (lightConfig != null)
            {
                var skinnedMeshRenderer = character.transform.GetComponentInChildren<SkinnedMeshRenderer>(true);
                // Reading Renderer.material gives this renderer its own material instance, so the
                // _lghtpow value affects only this character.
                var mat = skinnedMeshRenderer.material;
                mat.SetFloat("_lghtpow", lightConfig.LightPower);
            }
        }

        /// <summary>
        /// Only the first rest point that matches the character's type is used. Its obstacle and
        /// the character's agent are always set to opposite states. With no match, neither one
        /// changes.
        /// </summary>
        private void ChagnePointObstacle(CharacterView ch, bool isObstacle)
        {
            foreach (HomePosition hp in _restPoints)
            {
                if (hp.Character == ch.Model.CharacterType)
                {
                    NavMeshObstacle navMesObstacle = hp.GetComponent<NavMeshObstacle>();
                    if (navMesObstacle != null)
                    {
                        navMesObstacle.enabled = isObstacle;
                    }
                    ch.PlayerAgent.enabled = !isObstacle;
                    return;
                }
            }
        }

        private void SetShadows()
        {
            CharacterShadow[] shadows = FindObjectsOfType<CharacterShadow>();
            if (shadows != null)
            {
                foreach (CharacterView ch in Characters)
                {

                    var shadow = shadows.FirstOrDefault(x => x.CharacterType == ch.CharacterType);
                    if (shadow != null)
                    {
                        // Visibility is forced on while the projector is looked up, then set back
                        // to its earlier value, so the character's state does not change.
                        var isvisible = ch.Model.IsVisible;
                        ch.SetVisible(true);
                        var projector = ch.GetComponentInChildren<Projector>();
                        shadow.SetProjectorToReciver(projector);
                        ch.SetVisible(isvisible);
                    }
                }
            }
        }

        private void CharacterFallenAsleep(CharacterModel characterModel)
        {
            // After four seconds the sleeping character runs away, in the same way as a swap does.
            _timer = Observable.Timer(TimeSpan.FromSeconds(4))
                .Subscribe(_ =>
                 {
                     CharacterRunningSleep(characterModel.CharacterType);
                 }).AddTo(gameObject);
        }

        public void OnDestroy()
        {
            GameModel.CharacterChanging -= CharacterChanging;
            GameModel.CharacterChanged -= CharacterChanged;

            foreach (var character in Characters)
            {
                character.Model.FallenAsleep -= CharacterFallenAsleep;
            }
            _timer?.Dispose();

            GameModel.Pause();
        }

        private void CharacterChanged(CharacterType oldChar, CharacterType newChar)
        {
            // Single throws unless exactly one view has the new character type.
            var ch = Characters.Single(ch1 => ch1.CharacterType == newChar);
            ch.SetVisible(true);
            ChagnePointObstacle(ch, false);
            // True only when this change follows a run-away from CharacterRunningAway. Otherwise
            // the character is simply placed at the saved last position.
            if (IsStartChangingCharacter)
            {
                const float distance = 5;
                var planes = GeometryUtility.CalculateFrustumPlanes(Camera);
                var path = new NavMeshPath();
                NavMeshHit closestPoint;
                var isOnNavMesh = NavMesh.SamplePosition(ch.transform.position, out closestPoint, 3, NavMesh.AllAreas);
                var isApplySetPath = isOnNavMesh && NavMesh.CalculatePath(closestPoint.position, _previousCharacterPositon, NavMesh.AllAreas, path);
                // The new character is moved only if it is out of view, or it is more than 3 units
                // from the NavMesh, or it has no complete path back. In that case it is warped
                // about 5 units behind the old position and then walks in.
                if (!GeometryUtility.TestPlanesAABB(planes, new Bounds(ch.transform.position, Vector3.one)) || !isApplySetPath || path.status != NavMeshPathStatus.PathComplete)
                {
                    var pos = GetAwailableStartPosition(_previousCharacterPositon, Vector3.back, distance);
                    ch.PlayerAgent.NawMeshAgent.Warp(pos);
                }

                if (_userInput == null)
                {
                    _userInput = UIController.GetComponentInChildren<TouchGameInput>(true);
                }

                // Touch input stays off until the walk completes. The completion callback also
                // turns camera following back on and clears the swap flag.
                _userInput.gameObject.SetActive(false);

                ch.MoveToUsingPathfinding(_previousCharacterPositon).DoOnCompleted(() =>
                {
                    var followTarget = Camera.GetComponent<FollowTargetAutoOffset>();
                    followTarget.IsEnabled = true;
                    _userInput.gameObject.SetActive(true);
                    IsStartChangingCharacter = false;
                }).Subscribe();
            }
            else
            {
                ch.transform.position = GameModel.GameState.LastActiveCharacterPosition;
            }
        }
        public bool IsStartChangingCharacter { get; private set; }

        private void CharacterRunningSleep(CharacterType newChar)
        {
            var ch = Characters.Single(ch1 => ch1.CharacterType == newChar);
            
            CharacterRunningAway(ch);
        }

        private void CharacterChanging(CharacterType newChar)
        {
            // With no active character there is nothing to send away.
            if (ActiveCharacterView == null)
                return;
            var ch = Characters.Single(ch1 => ch1.CharacterType == ActiveCharacterView.CharacterType);
            
            CharacterRunningAway(ch);
        }

        private void CharacterRunningAway(CharacterView currentCharacter)
        {
            // Setting the flag and position here is what makes CharacterChanged walk the next
            // character in.
            IsStartChangingCharacter = true;
            _previousCharacterPositon = currentCharacter.transform.position;
            const int distance = 5;
            var endPosition = GetAwailableEndPosition(currentCharacter.transform.position, Vector3.right, distance);
            var pos = endPosition - currentCharacter.transform.position;

            var followTarget = Camera.main.GetComponent<FollowTargetAutoOffset>();
            followTarget.IsEnabled = false;
            // The leaving character is hidden only after it reaches the end point. Camera
            // following stays off until the incoming character arrives.
            currentCharacter.MoveToUsingPathfinding(endPosition).DoOnCompleted(() =>
            {
                currentCharacter.SetVisible(false);
            }).Subscribe();
        }

        /// <summary>
        /// Looks for a NavMesh point about distance units away that can be reached in a straight
        /// line from startPosition. After each blocked try, the direction turns by the loop index
        /// in degrees, so the turns add up to 0, 1, 3, 6 and so on. After 360 tries it returns the
        /// last sampled point, even if that point is blocked.
        /// </summary>
        public Vector3 GetAwailableEndPosition(Vector3 startPosition, Vector3 preferredDirection, float distance)
        {
            var dir = preferredDirection;
            var targetPosition = startPosition + dir * distance;

            for (int i = 0; i < 360; i++)
            {
                var hit = new NavMeshHit();
                // The target is snapped to the nearest NavMesh point within 5 units of the ideal
                // spot.
                NavMesh.SamplePosition(startPosition + dir * distance, out hit, 5, NavMesh.AllAreas);
                targetPosition = hit.position;

                // A raycast hit means something blocks the straight line, so the next direction is
                // tried.
                if (NavMesh.Raycast(startPosition, targetPosition, out hit, NavMesh.AllAreas))
                {
                    dir = Quaternion.AngleAxis(i, Vector3.up) * dir;
                }
                else
                {
                    break;
                }
            }

            return targetPosition;
        }

        /// <summary>
        /// Tries points distance units from targetPosition, turning the direction in the same
        /// cumulative way. It returns the last corner of the first path found from the target,
        /// which is where that path actually ends.
        /// </summary>
        public Vector3 GetAwailableStartPosition(Vector3 targetPosition, Vector3 preferredDirection, float distance)
        {
            var dir = preferredDirection;
            var startPosition = targetPosition + dir * distance;

            for (int i = 0; i < 360; i++)
            {
                var path = new NavMeshPath();

                startPosition = targetPosition + dir * distance;
                if (!NavMesh.CalculatePath(targetPosition, startPosition, NavMesh.AllAreas, path))
                {
                    dir = Quaternion.AngleAxis(i, Vector3.up) * dir;
                }
                else
                {
                    return path.corners.Last();
                }
            }

            // Returned only when none of the 360 tries gave a path.
            return startPosition;
        }
    }
}
