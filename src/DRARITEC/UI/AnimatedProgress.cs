/*
 * Spins an image as a busy indicator by rotating it _rotationSpeed degrees about Z every frame, so
 * its speed depends on frame rate.
 */
namespace DRARITEC.UI
{
    using UnityEngine;
    using UnityEngine.UI;

    public class AnimatedProgress : MonoBehaviour
    {
        [SerializeField]
        private Image _progressIcon;

        [SerializeField]
        private float _rotationSpeed = 6f;

        public void Update()
        {
            _progressIcon.transform.Rotate(0, 0, _rotationSpeed);
        }
    }
}
