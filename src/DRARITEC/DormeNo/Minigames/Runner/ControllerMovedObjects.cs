/*
 * Moves the rigidbody along x at the current difficulty speed and steps the difficulty as each
 * level's time runs out. UpdateMovedObjects counts down by the fixed timestep, so it belongs in a
 * per-physics-step call.
 */
using UnityEngine;

namespace DRARITEC.DormeNo.Minigames.Runner
{
    public class ControllerMovedObjects : MonoBehaviour
    {
        //Movement.
        [SerializeField]
        private Rigidbody _rb = null;
        [SerializeField]
        private DifficultyRunner _difficultyRunner = null;

        private Transform _camera;
        private Transform _char;
        private Transform _ai;
        private float _timeRun;

        public void UpdateMovedObjects()
        {
            float speed = 0f;

            _timeRun -= Time.fixedDeltaTime;

            if (_timeRun <= 0 && _difficultyRunner.IndexDifficulty < _difficultyRunner.Difficulty.Count - 1)
            {
                // The difficulty advances only while moving. At rest, the current level's time and
                // speed are reloaded instead.
                if(_rb.velocity.x != 0)
                    _difficultyRunner.IncrementDifficulty();

                _difficultyRunner.UpdateDifficulty(ref _timeRun, out speed);
                SetSpeed(speed);
            }
        }
        // VIEW
        public void GameOver()
        {
            SetSpeed(0f);
        }
        public void SetSpeed(float x)
        {
            _rb.velocity = new Vector3(x, 0, 0);
        }
        public void ResetGame()
        {
            _timeRun = 0;
            transform.position = Vector3.zero;
        }
    }
}
