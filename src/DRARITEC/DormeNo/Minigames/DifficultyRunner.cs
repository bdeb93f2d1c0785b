/*
 * Tracks the current difficulty level, keyed by integer index, and derives the run speed and the
 * level's duration from it. Levels are added by index and IncrementDifficulty advances one step.
 * UpdateDifficulty copies the current level's time and speed factor out, and ResetDifficulty
 * returns to level 0 with factor 1.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DRARITEC.DormeNo.Minigames
{
    public class DifficultyRunner : MonoBehaviour
    {
        private int _indexDifficulty;

        [SerializeField]
        private int _speedCamera = 1;

        [SerializeField]
        private Dictionary<int, Difficulty> _difficulty = new Dictionary<int, Difficulty>();

        private float _koefSpeed = 1f;

        public Dictionary<int, Difficulty> Difficulty => _difficulty;
        public int IndexDifficulty => _indexDifficulty;

        public void AddDifficulty(int index, Difficulty dif)
        {
            _difficulty.Add(index, dif);
        }
        public void IncrementDifficulty()
        {
            _indexDifficulty++;
        }
        public void UpdateDifficulty(ref float timeRun, out float speed)
        {
            timeRun = _difficulty[_indexDifficulty].time;
            _koefSpeed = _difficulty[_indexDifficulty].koeffSpeed;
            // The speed is the camera speed times the level's factor, e.g. 1 * 1.5 = 1.5.
            speed = _speedCamera * _koefSpeed;
        }
        public float Speed => _speedCamera * _koefSpeed;
        public float Time  => _difficulty[_indexDifficulty].time;

        public void ResetDifficulty()
        {
            _indexDifficulty = 0;
            _koefSpeed = 1;
        }
    }
    [System.Serializable]
    public class Difficulty
    {
        public float                 time;
        public float                 koeffSpeed;
        public Dictionary<string, bool> segments = new Dictionary<string, bool>();
    }
}
