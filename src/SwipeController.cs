/*
 * Turns the first touch into at most one OnSwipe event per gesture. The first frame with movement
 * records a start position. A later moving frame compares the displacement, picks the larger axis
 * and raises the event if that axis is enabled. _eventSent then blocks further events until a
 * frame with no movement resets both flags.
 */
using System;
using UnityEngine;

public class SwipeController : MonoBehaviour
{
    public enum SwipeDirection
    {
        Up,
        Down,
        Right,
        Left,
    }

    public event Action<SwipeDirection> OnSwipe;

    /// <summary>
    /// True from the first moving frame until a frame where the touch does not move.
    /// </summary>
    private bool _swiping;
    /// <summary>
    /// Set once a direction has been decided, so a drag produces only one event.
    /// </summary>
    private bool _eventSent;

    private Vector2 _lastPosition;

    [SerializeField] private bool _swipeHorizontal;
    [SerializeField] private bool _swipeVertical;

    [SerializeField] private float _swipeDeltaHorizontal = 10f;
    [SerializeField] private float _swipeDeltaVertical = 10f;

    private void Update()
    {
        Swipe();
    }

    private void Swipe()
    {
        if (Input.touchCount == 0)
        {
            return;
        }

        // A frame with zero movement ends the gesture, even if the finger is still down.
        if (Input.GetTouch(0).deltaPosition.sqrMagnitude != 0f)
        {
            if (_swiping == false)
            {
                _swiping = true;
                _lastPosition = Input.GetTouch(0).position;
            }
            else
            {
                if (_eventSent == false)
                {
                    if (OnSwipe != null)
                    {
                        // Measured from the position stored on the first moving frame. For
                        // example, a move from (100, 900) to (140, 905) gives (40, 5), which takes
                        // the horizontal branch.
                        Vector2 position = Input.GetTouch(0).position - _lastPosition;
                        if (Mathf.Abs(position.x) > Mathf.Abs(position.y))
                        {
                            if (_swipeHorizontal == true)
                            {
                                // Branches on whether the gesture started in the upper half, since
                                // Unity screen y grows upward. In the upper half, x = 40 exceeds
                                // the default delta of 10 and gives Right.
                                if (Mathf.Abs(_lastPosition.y) > Screen.height / 2)
                                {
                                    OnSwipe(position.x > _swipeDeltaHorizontal ? SwipeDirection.Right : SwipeDirection.Left);
                                }
                                else
                                {
                                    OnSwipe(position.x < _swipeDeltaHorizontal ? SwipeDirection.Right : SwipeDirection.Left);
                                }
                            }
                        }
                        else
                        {
                            if (_swipeVertical == true)
                            {
                                if (Mathf.Abs(_lastPosition.x) > Screen.width / 2)
                                {
                                    OnSwipe(position.y > _swipeDeltaVertical ? SwipeDirection.Up : SwipeDirection.Down);
                                }
                                else
                                {
                                    OnSwipe(position.y < _swipeDeltaVertical ? SwipeDirection.Up : SwipeDirection.Down);
                                }
                            }
                        }
                        // Set even when the chosen axis is disabled, so that gesture raises
                        // nothing more.
                        _eventSent = true;
                    }
                }
            }
        }
        else
        {
            _swiping = false;
            _eventSent = false;
        }
    }
}
