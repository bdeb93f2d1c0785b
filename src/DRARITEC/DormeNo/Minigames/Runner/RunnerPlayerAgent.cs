using DRARITEC.Audio;
using UnityEngine;

namespace DRARITEC.DormeNo.Minigames.Runner
{
    /// <summary>
    /// Moves a runner across the three lanes and makes it jump. A drag asks for one move (sideways:
    /// a lane change, up: a jump) until it ends; the move is made on the next UpdateChar, which
    /// the owner calls every physics step while the runner runs. Lane 0 is at +Z, lane 2 at -Z,
    /// one SizeCell.y apart.
    /// </summary>
    public class RunnerPlayerAgent : MonoBehaviour
    {
        [SerializeField]
        private RunnerController _runnerController = null;
        [SerializeField]
        private Animator _animator = null;
        [SerializeField]
        private float _swipeDelta = 10f;
        [SerializeField]
        private float _laneChangeTime = 0.2f;
        [SerializeField]
        private float _jumpTime = 0.7f;
        [SerializeField]
        private float _jumpHeight = 2f;

        private bool _isRunning;
        private bool _dragUsed;
        private int _lane = 1;
        private int _laneChange;
        private bool _jumpAsked;
        private float _jumpTimer;

        public void SetStart()
        {
            _isRunning = false;
            _lane = 1;
            _laneChange = 0;
            _jumpAsked = false;
            _jumpTimer = 0;
            transform.localPosition = new Vector3(transform.localPosition.x, 0, 0);
            SetAnim(TypeAnim.IsIdle);
        }

        public void SetRun()
        {
            _isRunning = true;
            SetAnim(TypeAnim.IsRun);
        }

        public void Crash()
        {
            _isRunning = false;
            SetAnim(TypeAnim.IsCrash);
        }

        public void OnDrag(Vector2 delta, Vector2 position)
        {
            if (_dragUsed || delta.magnitude < _swipeDelta)
            {
                return;
            }

            if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
            {
                _laneChange = delta.x > 0 ? 1 : -1;
            }
            else if (delta.y > 0)
            {
                _jumpAsked = true;
            }
            _dragUsed = true;
        }

        public void OnEndDrag(Vector2 position)
        {
            _dragUsed = false;
        }

        /// <summary>
        /// One physics step of the runner; only the player's own moves make a sound.
        /// </summary>
        public void UpdateChar(bool isPlayer)
        {
            if (!_isRunning)
            {
                return;
            }

            int lane = Mathf.Clamp(_lane + _laneChange, 0, 2);
            if (lane != _lane)
            {
                SetAnim(lane < _lane ? TypeAnim.IsLeft : TypeAnim.IsRight);
                if (isPlayer) Sound.RunnerSwipe.Play();
                _lane = lane;
            }
            _laneChange = 0;

            if (_jumpAsked && _jumpTimer <= 0)
            {
                _jumpTimer = _jumpTime;
                SetAnim(TypeAnim.IsJump);
                if (isPlayer) Sound.RunnerSwipe.Play();
            }
            _jumpAsked = false;

            float dt = Time.fixedDeltaTime;
            float laneWidth = _runnerController.SizeCell.y;
            Vector3 pos = transform.localPosition;
            pos.z = Mathf.MoveTowards(pos.z, -(_lane - 1) * laneWidth, laneWidth * dt / _laneChangeTime);

            if (_jumpTimer > 0)
            {
                _jumpTimer -= dt;
                pos.y = _jumpTimer > 0 ? _jumpHeight * Mathf.Sin(Mathf.PI * (1 - _jumpTimer / _jumpTime)) : 0;
                if (_jumpTimer <= 0)
                {
                    SetAnim(TypeAnim.IsRun);
                }
            }
            transform.localPosition = pos;
        }

        private void SetAnim(TypeAnim anim)
        {
            _animator.SetTrigger(anim.ToString());
        }
    }
}
