/*
 * Shows a snake head: tints its colorized image with the snake color and mirrors the head art to
 * face left or right.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.DormeNo.Minigames.Snakes.View {
    public class SnakeHeadView : MonoBehaviour {
        [SerializeField] private GameObject _headArt;

        [SerializeField] private Image _colorizedPart;

        private bool _currentHeadDir;

        public void SetHeadColor (SnakeColor color) {
            _colorizedPart.color = color.GetUnityColor ();
        }

        public void ChangeHeadDirection (bool toRight) {
            var headTransform = _headArt.GetComponent<Transform> ();
            // An x scale of -1 mirrors the art horizontally, and z is set to 0.
            headTransform.localScale = new Vector3 (toRight ? 1 : -1, 1, 0);
        }
    }
}
