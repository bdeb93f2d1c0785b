// Engine stand-in: immediate-mode GUI (GUI, GUILayout, styles, Event); nothing is drawn, buttons are never pressed.
namespace UnityEngine
{
    /// <summary>
    /// Immediate-mode calls draw nothing and only return their inputs, false or new objects.
    /// </summary>
    public enum EventType { MouseDown = 0, Layout = 8 }

    public class Event
    {
        private static readonly Event Layout = new Event { type = EventType.Layout };

        /// <summary>
        /// Always the same Layout event, while Unity hands OnGUI the event currently being
        /// processed.
        /// </summary>
        public static Event current { get { return Layout; } }

        public EventType type;
        public Vector2 mousePosition;
    }

    public class GUIStyleState
    {
        public Color textColor = Color.black;
    }

    public class GUIStyle
    {
        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            alignment = other.alignment;
            fontSize = other.fontSize;
            normal = new GUIStyleState { textColor = other.normal.textColor };
        }

        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
        /// <summary>
        /// Falls back to 16 when fontSize is 0, instead of reading the font as Unity does.
        /// </summary>
        public float lineHeight { get { return fontSize > 0 ? fontSize : 16f; } }
    }

    public class GUISkin : ScriptableObject
    {
        public GUIStyle label = new GUIStyle();
        public GUIStyle toggle = new GUIStyle();
        public GUIStyle window = new GUIStyle();
    }

    public sealed class GUILayoutOption
    {
    }

    public class GUI
    {
        public delegate void WindowFunction(int id);

        private static GUISkin _skin;

        public static Color color = Color.white;
        public static Color contentColor = Color.white;
        public static Matrix4x4 matrix = Matrix4x4.identity;

        public static GUISkin skin
        {
            get { return _skin ?? (_skin = ScriptableObject.CreateInstance<GUISkin>()); }
            set { _skin = value; }
        }

        public static void Box(Rect position, string text) { }
        public static bool Button(Rect position, string text) { return false; }
        public static void Label(Rect position, string text, GUIStyle style) { }
        /// <summary>
        /// The window function is never called here, unlike Unity, which calls it to draw the
        /// window's contents.
        /// </summary>
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style) { return clientRect; }
        public static void DragWindow() { }
        public static void DragWindow(Rect position) { }
    }

    public class GUILayout
    {
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style) { return scrollPosition; }
        public static void EndScrollView() { }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return false; }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static void Space(float pixels) { }
        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) { return value; }

        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, GUIStyle style, params GUILayoutOption[] options)
        {
            return screenRect;
        }
    }
}
