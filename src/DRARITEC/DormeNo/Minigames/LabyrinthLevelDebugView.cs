/*
 * Shows the first Labyrinth found in the scene as "LevelIndex-SubLevelIndex" in this object's
 * Text, refreshed on every physics step.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.DormeNo.Minigames
{
    public class LabyrinthLevelDebugView : MonoBehaviour
    {
        Labyrinth _labyrinth;

        Text _text;

        public void Awake()
        {
            _labyrinth = FindObjectOfType<Labyrinth>();
            _text = GetComponent<Text>();
        }

        public void FixedUpdate()
        {
            _text.text = $"{_labyrinth.LevelIndex}-{_labyrinth.SubLevelIndex}";
        }
    }
}
