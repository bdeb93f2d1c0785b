/*
 * Drives one character's scene object from its CharacterModel. Init binds the model chosen by
 * CharacterType, subscribes to its sleep and active-state events, places and shows the character,
 * and ties a purring animation to an optional child drag object. Update copies the transform into
 * the model once the character has moved far enough, and the two Move methods return observables
 * that finish when a navmesh destination or a distance along a direction is reached. GameState
 * must be injected and Init run before Model is used; OnDestroy removes the model subscriptions.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UniRx;
using DRARITEC.Animation;
using DRARITEC.Audio;
using DRARITEC.Interactivity;
using DRARITEC.Interactivity.Character;
using DRARITEC.Model;
using DRARITEC.DormeNo.Model;
using UnityDI;
using UnityDI.SceneObjectBinding;
using Random = UnityEngine.Random;


namespace DRARITEC.DormeNo.View
{
    public class CharacterView : SceneObject {
        public CharacterType CharacterType;

        private NavMeshAgent _agent;
        private Animator _animator;
        private Collider _collider;
        private DRARITEC.Animation.BaseAnimationController _animationController;
        private Collider _interactiveZoneCollider;
        private bool _isInitialized = false;
        private UserInputDragInteractiveObject _dragInteractiveObject;
        private Transform _graphics;
        private bool _isTurnedToUser;

        private Vector3 _previousPosition;
        private float _timeSinceStopMoving;
        private Vector3 _positionBeforeStartMoving;
        private float _sqrMovingAmount;

        [Dependency]
        public GameModel GameState { get; set; }
        public CharacterModel Model { get; private set; }
        public PlayerAgent PlayerAgent { get; private set; }
        public bool IsChanging { get; set; }
        private IObserver<Unit> _observer;

        public void Deinit() {
            _isInitialized = false;
        }

        void RepairCharacterPosition() {
            // The layer index becomes a bit mask by shifting 1; if an active character has no
            // ground within 10 units below it, it is moved to the first portal position listed for
            // its location.
            int layerMask = LayerMask.NameToLayer("Ground");
            RaycastHit[] hits = Physics.RaycastAll(new Ray(this.transform.position, Vector3.down), 10f, 1 << layerMask);
            if (Model.IsActive && hits.Length == 0) {
                Debug.Log("repairing position for " + Model.CharacterType);
                var pos = GameState.GameSettings.PortalsSettings.FirstOrDefault(p => p.Location == Model.Location).Position;
                Debug.Log($"Position for {Model.CharacterType} repaired from {this.transform.position} to {pos}");
                this.transform.position = pos;
            }
        }

        private void Start() {
            RepairCharacterPosition();
        }

        public void Init() {
            // Deinit clears this flag, so a later call repeats every step below, including the
            // event subscriptions.
            if (_isInitialized) {
                return;
            }
            
            _agent = GetComponent<NavMeshAgent>();
            var interactiveZone = GetComponentInChildren<SceneInteractiveZone>(true);
            if (interactiveZone != null) {
                _interactiveZoneCollider = interactiveZone.GetComponent<Collider>();
            } else {
                Debug.Log($"Interactive zone for {CharacterType} is null");
            }
            
            _dragInteractiveObject = GetComponentInChildren<UserInputDragInteractiveObject>();
            if (_dragInteractiveObject != null) {
                // These lambdas read _animator only when the events fire, after Init has assigned
                // it further down.
                _dragInteractiveObject.DragStarted += _ => _animator.SetBool("IsPurring", true);
                _dragInteractiveObject.Released += _ => _animator.SetBool("IsPurring", false);
                _dragInteractiveObject.PointerExit += () => _animator.SetBool("IsPurring", false);
            }

            _isInitialized = true;
           
            _graphics = transform.Find("Graphics");
            _collider = GetComponent<Collider>();
            PlayerAgent = GetComponent<PlayerAgent>();

            Model = GameState.GetCharacterModelByType(CharacterType);
            Model.Init();
            Model.WokeUp += OnCharacterWokeUp;
            Model.FallenAsleep += CharacterFallenAsleep;
            Model.ActiveStateChanged += ModelOnActiveStateChanged;
            // Run once directly so collider, drag and graphics state match the model's active flag
            // before any change event; SetGreeting checks for a null animator because _animator is
            // not fetched yet at this point.
            ModelOnActiveStateChanged(Model);


            // The character starts at the model's saved position, facing negative z.
            transform.position = Model.Position;
            transform.rotation = Quaternion.LookRotation(Vector3.back);
            _animator = GetComponent<Animator>();
            _animationController = GetComponent<BaseAnimationController>();

            SetVisible(Model.IsVisible);

            // A sleeping character is hidden even if the model says visible, and SetVisible writes
            // false back into Model.IsVisible.
            if (Model.IsSleeping) {
                Debug.Log($"{Model.CharacterType} is sleeping. set it invisible");
                SetVisible(false);
            }

            StartCoroutine(WaitAndSetVisible());
        }

        public void ReinitAgent() {
            PlayerAgent = GetComponent<PlayerAgent>();
        }

        IEnumerator WaitAndSetVisible() {
            // After the frame, only the active and awake character has its stored visibility
            // applied again.
            yield return new WaitForEndOfFrame();
            if (GameState.ActiveCharacter != null && GameState.ActiveCharacter.CharacterType == CharacterType &&
                !Model.IsSleeping) {
                SetVisible(Model.IsVisible);
            }
        }

        public void SetGreeting(bool isGreeting) {
           
            if (_animator != null)    
                _animator.SetBool("IsGreating", isGreeting);
        }

        private void ModelOnLocationChanged() {
            Model.LocationChanged -= ModelOnLocationChanged;
            _isInitialized = false;
        }

        private void ModelOnActiveStateChanged(CharacterModel characterModel) {
            // Active characters accept drag input and turn off their interactive zone collider;
            // inactive ones do the reverse. Graphics are only switched on here, so deactivation
            // leaves them as they were.
            if (_dragInteractiveObject != null) {
                if (characterModel.IsActive) {
                    _dragInteractiveObject.EnableInteraction();
                } else {
                    _dragInteractiveObject.DisableInteraction();
                }
            }

            if (characterModel.IsActive) {
                SetGreeting(false);
            }
            if (_interactiveZoneCollider != null) {
                _interactiveZoneCollider.enabled = !characterModel.IsActive;
            }
            if (characterModel.IsActive && _graphics != null) {
                _graphics.gameObject.SetActive(characterModel.IsActive);
            }
        }

        public void SetVisible(bool isVisible) {
            // The flag is stored in the model too, which Init and WaitAndSetVisible read back; the
            // Graphics child and collider must already be cached by Init.
            Model.IsVisible = isVisible;
            _graphics.gameObject.SetActive(isVisible);
            _collider.enabled = isVisible;
            if (_animationController != null) {
                _animationController.enabled = isVisible;
            }
        }

        private void LateUpdate() {
            // Runs every frame without the init and active checks that Update makes.
            Model.Energy.UpdateEnergy();
        }

        public void Update() {
            if (!_isInitialized) {
                return;
            }

            if (!Model.IsActive) {
                return;
            }

            if (!Model.IsEnabled) {
                return;
            }

            // Squared distance, so the threshold of 1 is one world unit: from a stored position at
            // 0, moving to 0.5 changes nothing, and moving on to 1.1 (1.21 squared) stores 1.1 in
            // the model and clears the turned-to-user flag.
            var distance = Vector3.SqrMagnitude(this.transform.position - _previousPosition);
            if (distance < 1) {
            }
            else {
                _previousPosition = this.transform.position;
                _isTurnedToUser = false;
                _timeSinceStopMoving = 0;
                Model.Position = this.gameObject.transform.position;
            }
        }

        private void TurnToUser() {
            Debug.Log("TurnToUser");
            // Turns toward the user at most once until Update clears the flag after the next move
            // of a unit.
            if (_isTurnedToUser) {
                return;
            }

            _isTurnedToUser = true;
            PlayerAgent.TurnTo(Vector2.down);
        }

        private void CharacterFallenAsleep(CharacterModel character) {
           // Stops movement and records this character, its position and its location as the last
           // active one in the game state.
           PlayerAgent.Move(false);


            GameState.GameState.LastActiveCharacter = character.CharacterType;
            GameState.GameState.LastActiveCharacterPosition = character.Position;
            GameState.GameState.LastActiveCharacterLocation = character.Location;
        }

        private void OnCharacterWokeUp(CharacterModel character) {
            
        }

        public IObservable<Unit> MoveToUsingPathfinding(Vector3 moveToPosition) {
            // Nothing starts until subscription, which enables the agent, sets the destination and
            // emits the transform. The position is then watched each frame and the sequence
            // completes at the first one within about 0.55 units (squared distance under 0.3).
            // Finally stops the agent, clears its path, disables it and ends the running
            // animation, whether it arrived or was disposed early.
            return Observable.Create<Transform>(obs =>
                {
                    PlayerAgent.NawMeshAgent.enabled = true;
                    PlayerAgent.MoveToPosition(moveToPosition);
                    obs.OnNext(transform);
                    obs.OnCompleted();
                    _animator.SetBool("IsRunning", true);
                    return Disposable.Empty;
                })
                .ContinueWith(t => t.ObserveEveryValueChanged(a => a.position))
                .First(pos => Vector3.SqrMagnitude(moveToPosition - pos) < .3)
                .AsUnitObservable()
                .Finally(() => { PlayerAgent.NawMeshAgent.Stop(); PlayerAgent.NawMeshAgent.ResetPath(); PlayerAgent.NawMeshAgent.enabled = false; _animator.SetBool("IsRunning", false);});
        }

        private void PlayerAgentOnStopped() {
            PlayerAgent.Stopped -= PlayerAgentOnStopped;
            _observer.OnCompleted();
            PlayerAgent.NawMeshAgent.Stop();
            PlayerAgent.Move(false);
        }

        public IObservable<Unit> MoveAlongDirection(Vector2 direction, float amount) {
            // Subscription records the start position and squared target distance, then starts
            // moving. It completes once the squared distance from the start exceeds that target;
            // amount 2 finishes just past 2 units. These are fields, so a second overlapping call
            // replaces the first one's start and target.
            return Observable.Create<Transform>(obs => {
                    _positionBeforeStartMoving = transform.position;
                    _sqrMovingAmount = amount * amount;
                    PlayerAgent.MoveDirection(direction);
                    PlayerAgent.Move(true);
                    obs.OnNext(PlayerAgent.transform);
                    obs.OnCompleted();
                    return Disposable.Empty;
                })
                .ContinueWith(t => t.ObserveEveryValueChanged(a => a.position))
                .First(newPosition => _sqrMovingAmount < Vector3.SqrMagnitude(newPosition - _positionBeforeStartMoving))
                .AsUnitObservable()
                .Finally(() => { PlayerAgent.Move(false); });
        }

        public void OnDestroy() {
            // Undoes the subscriptions made in Init; removing a handler that was never added has
            // no effect.
            Model.WokeUp -= OnCharacterWokeUp;
            Model.FallenAsleep -= CharacterFallenAsleep;
            Model.ActiveStateChanged -= ModelOnActiveStateChanged;
            Model.LocationChanged -= ModelOnLocationChanged;
            _isInitialized = false;
        }
    }
}
