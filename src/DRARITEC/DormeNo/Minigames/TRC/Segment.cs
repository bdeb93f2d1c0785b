using DRARITEC.DormeNo.Minigames.Runner;
using UnityEngine;

namespace DRARITEC.DormeNo.Minigames.TRC
{
    /// <summary>
    /// One piece of runner track: Length cells long, with its obstacles, coins and decor variants
    /// as children and the path an AI runner follows through it. Segments are built once and
    /// reused: DisableSegment takes one off the track ready for its next use.
    /// </summary>
    public class Segment : MonoBehaviour
    {
        public int Length;
        public string Decor;
        /// <summary>
        /// The track stage the segment was last loaded for.
        /// </summary>
        public int Difficulty;
        /// <summary>
        /// World X where the segment ends.
        /// </summary>
        public float PositonX;

        public DecorController decorController;
        public GameObject obstacles;
        public GameObject coins;

        private PathRunner _path;

        public void SetPath(PathRunner path)
        {
            _path = path;
        }

        public PathRunner GetPath()
        {
            return _path;
        }

        /// <summary>
        /// Hides the decor, shows again the obstacles that were cleared and takes the segment off
        /// the track; its coins come back when it is enabled again.
        /// </summary>
        public void DisableSegment()
        {
            decorController.DisableDecor();
            foreach (Transform obstacle in obstacles.transform)
            {
                obstacle.gameObject.SetActive(true);
            }
            gameObject.SetActive(false);
        }
    }
}
