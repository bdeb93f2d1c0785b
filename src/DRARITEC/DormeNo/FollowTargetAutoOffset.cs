using DRARITEC.DormeNo.View;
using UnityEngine;

namespace DRARITEC.DormeNo
{
    /// <summary>
    /// Camera follow of the active character, at the offset the camera had from the first
    /// character it followed.
    /// </summary>
    public class FollowTargetAutoOffset : MonoBehaviour
    {
        public bool IsEnabled { get; set; } = true;

        private LocationView _locationView;
        private Vector3? _offset;

        private void Start()
        {
            _locationView = FindObjectOfType<LocationView>();
        }

        private void LateUpdate()
        {
            if (!IsEnabled)
            {
                return;
            }
            var target = _locationView.ActiveCharacterView;
            if (target == null)
            {
                return;
            }
            if (_offset == null)
            {
                _offset = transform.position - target.transform.position;
            }
            transform.position = target.transform.position + _offset.Value;
        }
    }
}
