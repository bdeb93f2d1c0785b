using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.DormeNo.Minigames
{
    /// <summary>
    /// Minigame HUD: score, steps used out of the allowed ones, and one heart per life.
    /// </summary>
    public class ScorePanel : MonoBehaviour
    {
        [SerializeField]
        private Text _scoreText;
        [SerializeField]
        private Text _stepText;
        [SerializeField]
        private GameObject[] _hearts = new GameObject[0];

        /// <summary>
        /// Shows the first hp hearts, whether a life was gained or lost.
        /// </summary>
        public void ChangeHeart(int hp, bool gained)
        {
            for (int i = 0; i < _hearts.Length; i++)
            {
                _hearts[i].SetActive(i < hp);
            }
        }

        public void ChangeScore(int score)
        {
            _scoreText.text = score.ToString();
        }

        public void ChangeStep(int maxSteps, int usedSteps)
        {
            _stepText.text = usedSteps + "/" + maxSteps;
        }
    }
}
