// Stand-in for the Unity engine's immediate-mode GUI: GUI, GUILayout, GUIStyle, Event and EventType.
namespace UnityEngine
{
    /// <summary>Nothing is drawn and no one clicks: drawing does nothing, buttons are not pressed, fields keep their text.</summary>
    public sealed class GUI
    {
        public static Color color { get; set; } = Color.white;

        public static void Label(Rect position, string text) { }
        public static void Box(Rect position, string text) { }
        public static void DrawTexture(Rect position, Texture image) { }
    }

    public sealed class GUILayout
    {
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void Label(string text) { }
        public static void Label(string text, GUIStyle style) { }
        public static void Box(string text) { }
        public static bool Button(string text) { return false; }
        public static string TextField(string text, int maxLength) { return text; }
        public static string TextArea(string text) { return text; }
        public static Vector2 BeginScrollView(Vector2 scrollPosition) { return scrollPosition; }
        public static void EndScrollView() { }
    }

    public class GUIStyle
    {
    }

    /// <summary>The GUI event being handled; with no input here each read gives a fresh layout pass.</summary>
    public sealed class Event
    {
        public EventType type { get; private set; } = EventType.Layout;
        public KeyCode keyCode { get; private set; } = KeyCode.None;

        public static Event current { get { return new Event(); } }

        /// <summary>Marks the event as handled.</summary>
        public void Use()
        {
            type = EventType.Used;
        }
    }

    public enum EventType
    {
        KeyDown = 4,
        KeyUp = 5,
        Layout = 8,
        Used = 12
    }
}
