/*
 * Turns a touch drag into a unit direction for the labyrinth, recomputed every frame through a
 * UniRx per-frame subscription. The first frame with any touch fixes the start point.
 * JoystickVector returns to zero only once every touch has ended.
 */
using System;
using UniRx;
using UnityEngine;

namespace DRARITEC.DormeNo.Minigames {
    public class TouchLabyrinthControl : LabyrinthControl, ILabyrinthControl
    {
        private bool _isPointerDown;
        private Vector2 _startDragPosition;
        private Vector2 _currentDragPosition;
        
        public Vector2 JoystickVector { get; private set; }

        public TouchLabyrinthControl()
        {
            Observable.EveryUpdate().Subscribe(_ => Update());
        }

        public void Update()
        {
            if (Input.touchCount > 0)
            {
                if (!_isPointerDown)
                {
                    _isPointerDown = true;
                    // Start and current positions both come from the last entry in the touch list,
                    // so adding a finger can switch which touch is read.
                    _startDragPosition = Input.GetTouch(Input.touchCount - 1).position;
                }
            }
            else
            {
                _isPointerDown = false;
                JoystickVector = Vector2.zero;
            }

            if (_isPointerDown)
            {
                _currentDragPosition = Input.GetTouch(Input.touchCount - 1).position;

                var delta = _currentDragPosition - _startDragPosition;
                var magnitude = Vector2.SqrMagnitude(delta);
                
                // Squared length against MaxSlideLength; beyond it the start point snaps to the
                // touch, zeroing that frame's vector.
                if (magnitude > MaxSlideLength) // 100*100 
                {
                    _startDragPosition += delta;
                }
            }

            var vector = _currentDragPosition - _startDragPosition;

            // Components shorter than VectorDelta are dropped, so a slight sideways drift yields a
            // straight move once normalized.
            if (Mathf.Abs(vector.x) < VectorDelta)
            {
                vector.x = 0;
            }

            if (Mathf.Abs(vector.y) < VectorDelta)
            {
                vector.y = 0;
            }
            
            JoystickVector = _isPointerDown ? vector.normalized : Vector2.zero;
        }

        public void Reset()
        {
            _currentDragPosition = _startDragPosition;
        }
    }
}
