/*
 * Turns a mouse drag into a unit direction for the labyrinth, recomputed every frame through a
 * UniRx per-frame subscription. Pressing the left button fixes a start point. While it is held,
 * JoystickVector points from that start toward the cursor, with small per-axis offsets dropped,
 * and releasing sets it to zero.
 */
using UniRx;
using UnityEngine;

namespace DRARITEC.DormeNo.Minigames {
    public class MouseLabyrinthControl : LabyrinthControl, ILabyrinthControl
    {
        private bool _isPointerDown;
        private Vector2 _startDragPosition;
        private Vector2 _currentDragPosition;
        
        public Vector2 JoystickVector { get; private set; }

        public MouseLabyrinthControl()
        {
            Observable.EveryUpdate().Subscribe(_ => Update());
        }

        public void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                _isPointerDown = true;
                _startDragPosition = Input.mousePosition;
            }
            if (Input.GetMouseButtonUp(0))
            {
                _isPointerDown = false;
                JoystickVector = Vector2.zero;
            }

            if (_isPointerDown)
            {
                _currentDragPosition = Input.mousePosition;

                var delta = _currentDragPosition - _startDragPosition;
                // MaxSlideLength is compared against the squared length. Past it, the start point
                // jumps onto the cursor, so that frame's vector is zero and the drag is measured
                // from there.
                var magnitude = Vector2.SqrMagnitude(delta);
                
                if (magnitude > MaxSlideLength) // 100*100 
                {
                    _startDragPosition += delta;
                }
            }

            Debug.DrawLine(_startDragPosition, _currentDragPosition, Color.cyan);

            var vector = _currentDragPosition - _startDragPosition;

            // Per-axis dead zone: if VectorDelta were 10, a drag of (30, 5) becomes (30, 0) and
            // normalizes to (1, 0), a straight move instead of a diagonal.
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

        /// <summary>
        /// Makes the start-to-cursor vector zero until Update next reads the cursor.
        /// </summary>
        public void Reset()
        {
            _currentDragPosition = _startDragPosition;
        }
    }
}
