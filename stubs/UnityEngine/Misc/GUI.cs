// Stand-in for the Unity engine's immediate-mode GUI: GUI, GUILayout, GUIStyle, Event and EventType, and
// GUIInput, through which the host or a test presses a button or types into a text field as the user would.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Nothing is drawn: drawing does nothing; a button or text field answers what GUIInput was given.</summary>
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
        public static bool Button(string text) { return GUIInput.TakePress(text); }

        public static string TextField(string text, int maxLength)
        {
            string typed = GUIInput.TakeTyped();
            if (typed == null) return text;
            return typed.Length > maxLength ? typed.Substring(0, maxLength) : typed;
        }

        public static string TextArea(string text) { return text; }
        public static Vector2 BeginScrollView(Vector2 scrollPosition) { return scrollPosition; }
        public static void EndScrollView() { }
    }

    /// <summary>
    /// The user's part, for the host or a test: what is pressed or typed now is answered in the next OnGUI pass
    /// (the engine sends one each frame), then forgotten whether or not anything took it.
    /// </summary>
    public static class GUIInput
    {
        private static List<string> g_pressed = new List<string>();
        private static List<string> g_passPressed = new List<string>();
        private static string g_typed, g_passTyped;

        /// <summary>Presses the button of that text: the first one drawn in the next pass answers true, once.</summary>
        public static void PressButton(string text)
        {
            g_pressed.Add(text);
        }

        /// <summary>Types text into the next text field drawn (in place of what it held, cut to its length).</summary>
        public static void Type(string text)
        {
            g_typed = text;
        }

        internal static void BeginPass()
        {
            g_passPressed = g_pressed;
            g_pressed = new List<string>();
            g_passTyped = g_typed;
            g_typed = null;
        }

        internal static void EndPass()
        {
            g_passPressed = new List<string>();
            g_passTyped = null;
        }

        internal static bool TakePress(string text)
        {
            return g_passPressed.Remove(text);
        }

        internal static string TakeTyped()
        {
            string typed = g_passTyped;
            g_passTyped = null;
            return typed;
        }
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
