/*
 * Drives a character through root motion constrained to the navmesh. Input methods set a flat
 * direction vector. Move toggles the animator's Forward value and the running sound. Each Update
 * rebuilds a target point three units along that vector and feeds the signed turn angle to the
 * animator. When RotateTransform is set, Update also turns the transform itself and tilts it to
 * the ground below. OnAnimatorMove applies the animator's root position, pulling it back onto the
 * navmesh where needed.
 */
using System;
using DG.Tweening;
using DRARITEC.Audio;
using DRARITEC.DormeNo;
using UnityDI;
using UnityEngine;
using UnityEngine.AI;

namespace DRARITEC.Interactivity.Character
{
    public class PlayerAgent : NavmeshMovingObject, IPlayerAgent
    {
        /// <summary>
        /// Scales deltaTime for the rotation Lerp. At 60 fps each frame covers 15/60 = 0.25 of the
        /// remaining turn.
        /// </summary>
        private const float RotationSpeedMultiplier = 15f;

        /// <summary>
        /// Starting with empty handlers lets the events be raised without a null check.
        /// </summary>
        public event Action Moved = () => { };
        public event Action Stopped = () => { };

        [Dependency]
        public Camera Camera { get; set; }

        public bool RotateTransform { get; set; }

        /// <summary>
        /// While false, the lockable angle stays frozen. Setting true copies in the latest free
        /// angle so the animator resumes from the current heading. The getter is private.
        /// </summary>
        public bool CanUpdateAngle
        {
            private get { return _canUpdateAngle; }
            set
            {
                _canUpdateAngle = value;
                if (_canUpdateAngle)
                    _lockableAngle = _nonLockableAngle;
            }
        }

        public Vector3 CurrentWorldPosition
            => transform != null ? transform.position : Vector3.zero;
        /// <summary>
        /// Caches the injected camera on first use and gives 0 when no camera is available.
        /// </summary>
        public float CameraYRotation
        {
            get
            {
                if (_camera == null)
                    _camera = Camera;
                if (_camera == null || _camera.transform == null)
                    return 0;
                return _camera.transform.rotation.eulerAngles.y;
            }
        }

        [SerializeField] private Sound _moveSound = Sound.RunMedium;

        /// <summary>
        /// Enables tilting the character to the ground normal in Update when RotateTransform is on.
        /// </summary>
        [SerializeField] private bool LookAlongVerticalDirection = true;

        private Vector3 cache;
        private Vector3 normal;

        private Vector3 _target;

        private bool _pause;
        private Vector3 _moveTargetVector;

        private Animator _animator;
        private bool _canUpdateAngle;
        /// <summary>
        /// Two angles go to the animator: one that can be held still via CanUpdateAngle, and one
        /// that always tracks.
        /// </summary>
        private float _lockableAngle;
        private float _nonLockableAngle;
        private float _forwardAmount;

        private Camera _camera;
        private Quaternion _rotation;
        private Vector3 _normal;

        private Vector3 _eulerAngles;

        public event Action CutPlantProgressComplete = () => { };

        /// <summary>
        /// Only the horizontal plane is used: input x maps to world x and input y to world z.
        /// Update recomputes the target every frame anyway.
        /// </summary>
        public void MoveDirection(Vector2 dir)
        {
            dir.Normalize();
            _moveTargetVector = new Vector3(dir.x, 0, dir.y);
            _target = transform.position + _moveTargetVector * 3;
            Moved();
        }

        /// <summary>
        /// The sound starts only when not already playing, so calling this every frame does not
        /// restart it.
        /// </summary>
        public void Move(bool move)
        {
            _forwardAmount = move ? 1 : 0;
            UpdateAnimator();
            if (move)
            {
                if (!_moveSound.IsPlaying())
                {
                    _moveSound.Play(transform);
                }
                Moved();
            }
            else
            {
                _moveSound.Stop(transform);
                Stopped();
            }
        }

        /// <summary>
        /// Pausing also forces a stop. Unpausing does not restart movement; a later Move(true) must
        /// do that.
        /// </summary>
        public void PauseFromUI(bool isPause)
        {
            _pause = isPause;
            Move(false);
        }

        private void UpdateAngle(float angle)
        {
            _nonLockableAngle = angle;
            if (CanUpdateAngle)
                _lockableAngle = angle;
        }

        private void UpdateAnimator()
        {
            _animator.SetFloat("Forward", _forwardAmount);
            _animator.SetFloat("LockableAngle", _lockableAngle);
            _animator.SetFloat("NonLockableAngle", _nonLockableAngle);
        }

        public override void Awake()
        {
            base.Awake();
            _animator = GetComponentInChildren<Animator>();
        }

        private void Start()
        {
            CanUpdateAngle = true;
            UpdateAnimator();
            // Starts facing world back (negative z), matching the tilt state that Update builds
            // on.
            _rotation = Quaternion.LookRotation(Vector3.back);
            _eulerAngles = _rotation.eulerAngles;
        }

        /// <summary>
        /// Searches for a clear direction by turning the ideal one in 1 degree steps about the up
        /// axis. It stops at the first ray of the given length that does not hit a navmesh edge.
        /// For example, with the edge straight ahead and clear ground 30 degrees round, about 30
        /// steps are taken. If all 160 tries are blocked, the direction comes back turned 160
        /// degrees.
        /// </summary>
        public Vector3 GetWayDirection(Vector3 idealDirection, float distance)
        {
            var dir = idealDirection;
            NavMeshHit hit;
            int angleStep = 1;
            float rotateAngle = 160;
            for (int i = 0; i < (int)(rotateAngle / angleStep); i++)
            {
                var targetPoint = transform.position + dir * distance;
                if (NavMesh.Raycast(transform.position, targetPoint, out hit, NavMesh.AllAreas))
                {
                    dir = Quaternion.AngleAxis(angleStep, Vector3.up) * dir;
                }
                else
                {
                    break;
                }
            }

            return dir;
        }
        private void OnAnimatorMove()
        {
            NavMeshHit hit;
            // The raycast reports a navmesh edge between the current spot and where root motion
            // wants to go. Landing exactly on the current spot falls to the plain sample below.
            if (NavMesh.Raycast(transform.position, _animator.rootPosition, out hit, NavMesh.AllAreas)
                && hit.position != transform.position)
            {
                cache = hit.position;
                normal = hit.normal;

                // Backs off from the edge along its normal by 0.2 of the attempted step. A 0.5
                // step gives a 0.1 offset. The result is then snapped to the navmesh within 4
                // units. If no point is found, the position is left unchanged this frame.
                if (NavMesh.SamplePosition(cache + normal * 0.2f * Vector3.Distance(transform.position, _animator.rootPosition), out hit, 4f, Layers.Navigation.LayerIndex))
                    transform.position = hit.position;

            }
            else if (NavMesh.SamplePosition(_animator.rootPosition, out hit, 4f, Layers.Navigation.LayerIndex))
            {
                transform.position = hit.position;
            }

            // Without RotateTransform, facing comes from the animation; with it, Update owns the
            // rotation.
            if (!RotateTransform)
                transform.rotation = _animator.rootRotation;
        }

        private void Update()
        {
            if (_pause)
                return;
            // Recomputed from the current position so the target moves with the character and
            // never gets reached.
            _target = transform.position + _moveTargetVector * 3;

            Quaternion targetRot;
            var posDelt = _target - transform.position;
            // A zero vector, such as before any input, keeps the current facing and gives a turn
            // angle of 0.
            if (posDelt == Vector3.zero)
                targetRot = transform.rotation;
            else
                targetRot = Quaternion.LookRotation(posDelt);

            // DeltaAngle returns the shortest signed difference. Facing 350 with a target at 10
            // gives 20, not -340.
            UpdateAngle(Mathf.DeltaAngle(transform.rotation.eulerAngles.y, targetRot.eulerAngles.y));
            UpdateAnimator();

            if (RotateTransform)
            {
                var newRot = Quaternion.Lerp(transform.rotation, targetRot, Time.deltaTime * RotationSpeedMultiplier);
                // Keeps only the lerped yaw. Pitch is filled in below from the ground, and roll
                // stays 0.
                _eulerAngles = new Vector3(0, newRot.eulerAngles.y, 0);
                _rotation = Quaternion.Euler(_eulerAngles);

                int idGround = LayerMask.NameToLayer("Ground");
                if (LookAlongVerticalDirection)
                {
                    var hits = Physics.RaycastAll(new Ray(transform.position, Vector3.down), 10, 1 << idGround);
                    if (hits.Length > 0)
                    {
                        var hitInfo = hits[0];
                        // Starts a 0.2 second tween of the stored normal toward the ground hit.
                        // This frame uses whatever value _normal currently holds, so the tilt
                        // eases in over several frames.
                        DOTween.To(() => _normal, x => _normal = x, hitInfo.normal, 0.2f).SetEase(Ease.InOutCirc);
                        var myFoward = _rotation * Vector3.forward;
                        // Projects the facing onto the plane under the character, so it pitches
                        // with the slope. Only the pitch component is kept.
                        var myProjectedFoward = myFoward - Vector3.Dot(myFoward, _normal) * _normal;
                        _rotation = Quaternion.LookRotation(myProjectedFoward, _normal);
                        var newEuFix = _rotation.eulerAngles;
                        _eulerAngles.x = newEuFix.x;
                    }
                }

                transform.eulerAngles = _eulerAngles;
            }

        }

        /// <summary>
        /// Sets a target only 0.1 units ahead so Update turns the character in place. Neither Moved
        /// nor the Forward value changes.
        /// </summary>
        public void TurnTo(Vector2 dir)
        {
            dir.Normalize();
            _moveTargetVector = new Vector3(dir.x, 0, dir.y);
            _target = transform.position + _moveTargetVector * 0.1f;
            UpdateAnimator();
        }

        private void OnCutProgressComplete()
        {
            CutPlantProgressComplete();
        }

        /// <summary>
        /// Red marks the current target point; green marks one unit along the move direction.
        /// </summary>
        private void OnDrawGizmos()
        {
            Gizmos.color = Color.red;
            Gizmos.DrawCube(_target, Vector3.one * 0.2f);
            Gizmos.color = Color.green;
            Gizmos.DrawCube(_moveTargetVector + transform.position, Vector3.one * 0.2f);
        }

    }
}
