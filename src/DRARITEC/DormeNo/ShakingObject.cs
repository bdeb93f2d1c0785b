/*
 * Shakes this object's local position along X, Y and Z from three stored animation curves, one
 * step per FixedUpdate. Start sets the shake length to the latest final key time among the
 * assigned curves. IsShakingCamera records the resting position and the per-axis scales. Each
 * fixed step then adds the scaled curve values to the current position. Once the length is
 * exceeded, the resting position is restored and shaking stops.
 */
using DRARITEC.DormeNo.Minigames;
using UnityEngine;

namespace DRARITEC.DormeNo
{
    public class ShakingObject : MonoBehaviour
    {
        [Header("Тряска камеры по оси X")] 
        [SerializeField] private StorableAnimationCurve _shakingCameraCurveX;
        [Header("Тряска камеры по оси Y")]
        [SerializeField] private StorableAnimationCurve _shakingCameraCurveY;
        [Header("Тряска камеры по оси Z")]
        [SerializeField] private StorableAnimationCurve _shakingCameraCurveZ;
        private Vector3 _defaultPos;
        private float _time;
        private float _timeShakingCamera;
        private bool _isShakingCamera = false;
        private float _koeffScaleX = 1;
        private float _koeffScaleY = 1;
        private float _koeffScaleZ = 1;
        /// <summary>
        /// Returns null when the curve asset is unassigned, and that axis then adds nothing.
        /// </summary>
        public AnimationCurve ShakingCameraCurveX
        {
            get { return _shakingCameraCurveX ? _shakingCameraCurveX.Curve : null; }
        }
        
        public AnimationCurve ShakingCameraCurveY
        {
            get { return _shakingCameraCurveY ? _shakingCameraCurveY.Curve : null; }
        }
        
        
        public AnimationCurve ShakingCameraCurveZ
        {
            get { return _shakingCameraCurveZ ? _shakingCameraCurveZ.Curve : null; }
        }

        private void Start()
        {
            float timeX = 0f;
            float timeY = 0f;
            float timeZ = 0f;

            if (ShakingCameraCurveX != null)
            {
                timeX = ShakingCameraCurveX.keys[ShakingCameraCurveX.keys.Length - 1].time; 
            }
            if (ShakingCameraCurveY != null)
            {
                timeY = ShakingCameraCurveY.keys[ShakingCameraCurveY.keys.Length - 1].time;
            }
            if (ShakingCameraCurveZ != null)
            {
                timeZ = ShakingCameraCurveZ.keys[ShakingCameraCurveZ.keys.Length - 1].time;
            }
            // For example, curves ending at 0.5, 0.8 and 0.3 seconds give a shake length of 0.8
            // seconds.
            _time = Mathf.Max(timeX, timeY, timeZ);
        }

        /// <summary>
        /// Starts a shake; the resting local position is stored and restored at the end. Defaults
        /// of zero give no movement on that axis.
        /// </summary>
        public void IsShakingCamera(float koeffScaleX = 0, float koeffScaleY = 0, float koeffScaleZ = 0)
        {
            // Restarting during a shake keeps the first resting position instead of capturing a
            // displaced one, so the final restore still returns to where the shake began. The
            // timer restarts from zero either way.
            if (!_isShakingCamera)
            {
                _defaultPos = transform.localPosition;
            }
            _timeShakingCamera = 0f;
            _isShakingCamera = true;
            _koeffScaleX = koeffScaleX;
            _koeffScaleY = koeffScaleY;
            _koeffScaleZ = koeffScaleZ;
        }

        private void FixedUpdate()
        {
            if (_isShakingCamera)
            {
                UpdateShakingCamera();
            }
        }
        
        private void UpdateShakingCamera()
        {
            _timeShakingCamera += Time.fixedDeltaTime;
            var valueX = 0f;
            var valueY = 0f;
            var valueZ = 0f;
            if (ShakingCameraCurveX != null)
            {
                valueX = ShakingCameraCurveX.Evaluate(_timeShakingCamera) * _koeffScaleX;
            }
            
            if (ShakingCameraCurveY != null)
            {
                valueY = ShakingCameraCurveY.Evaluate(_timeShakingCamera) * _koeffScaleY;
            }
            
            if (ShakingCameraCurveZ != null)
            {
                valueZ = ShakingCameraCurveZ.Evaluate(_timeShakingCamera) * _koeffScaleZ;
            }
            // Offsets are added to the current position, not to _defaultPos, so they build up from
            // step to step and each curve value works as a per-step displacement.
            transform.localPosition = new Vector3(transform.localPosition.x + valueX,
                transform.localPosition.y + valueY,
                transform.localPosition.z + valueZ);
            // With a length of 0.8 s and a 0.02 s fixed step, this branch runs on the first step
            // whose summed time passes 0.8. It snaps the object back to rest and clears the flag,
            // so FixedUpdate stops stepping.
            if (_timeShakingCamera > _time)
            {
                transform.localPosition = _defaultPos;
                _timeShakingCamera = 0f;
                _isShakingCamera = false;
            }
            
        }
    }
}
