// Engine stand-in: Input fed by the host (EngineHost.Tap/Drag/PressKey): one pointer that is both the
// mouse (button 0) and touch 0. Presses made between frames show in the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only two keys exist here, while Unity's KeyCode has one member per key, with these two at
    /// the same values.
    /// </summary>
    public enum KeyCode
    {
        Escape = 27, BackQuote = 96
    }

    /// <summary>
    /// Unity's TouchPhase also has Canceled (4), which this stub lacks.
    /// </summary>
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3 }

    public struct Touch
    {
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public static class Input
    {
        private static HashSet<KeyCode> _pendingKeys = new HashSet<KeyCode>();
        private static HashSet<KeyCode> _keys = new HashSet<KeyCode>();
        private static bool _held, _pendingDown, _pendingUp, _down, _up;
        private static Vector2 _position, _framePosition;
        private static Touch[] _touches = new Touch[0];

        public static Vector3 mousePosition { get { return _position; } }
        public static int touchCount { get { return _touches.Length; } }

        public static Touch GetTouch(int index) { return _touches[index]; }

        /// <summary>A pressed key is down for exactly the next frame.</summary>
        public static bool GetKeyDown(KeyCode key) { return _keys.Contains(key); }

        /// <summary>
        /// Buttons other than 0 always read false here, while Unity also reports the right and
        /// middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && (_held || _down); }
        public static bool GetMouseButtonDown(int button) { return button == 0 && _down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && _up; }

        internal static void PressKey(KeyCode key) { _pendingKeys.Add(key); }

        internal static void PointerDown(Vector2 position)
        {
            _position = position;
            _held = true;
            _pendingDown = true;
        }

        internal static void PointerMove(Vector2 position) { _position = position; }

        internal static void PointerUp(Vector2 position)
        {
            _position = position;
            _held = false;
            _pendingUp = true;
        }

        /// <summary>Frame start: what happened since the last frame becomes this frame's input.</summary>
        internal static void BeginFrame()
        {
            _keys = _pendingKeys;
            _pendingKeys = new HashSet<KeyCode>();
            _down = _pendingDown;
            _up = _pendingUp;
            _pendingDown = _pendingUp = false;
            if (_held || _up)
            {
                var phase = _down ? TouchPhase.Began : !_held ? TouchPhase.Ended
                    : _position != _framePosition ? TouchPhase.Moved : TouchPhase.Stationary;
                _touches = new[] { new Touch { position = _position, deltaPosition = _down ? Vector2.zero : _position - _framePosition, phase = phase } };
            }
            else _touches = new Touch[0];
            _framePosition = _position;
        }

        internal static void Reset()
        {
            _pendingKeys = new HashSet<KeyCode>();
            _keys = new HashSet<KeyCode>();
            _held = _pendingDown = _pendingUp = _down = _up = false;
            _position = _framePosition = Vector2.zero;
            _touches = new Touch[0];
        }
    }
}
