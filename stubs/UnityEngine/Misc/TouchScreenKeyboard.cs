// Stand-in for the Unity engine's TouchScreenKeyboard.
namespace UnityEngine
{
    /// <summary>
    /// Open gives a keyboard that holds its text; it is visible while active and not done. No one types here:
    /// whoever stands for the user sets text and done.
    /// </summary>
    public class TouchScreenKeyboard
    {
        private static TouchScreenKeyboard g_open;

        public string text { get; set; }
        public bool active { get; set; }
        public bool done { get; set; }

        private TouchScreenKeyboard(string text)
        {
            this.text = text;
            active = true;
        }

        public static bool visible
        {
            get { return g_open != null && g_open.active && !g_open.done; }
        }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default,
            bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "")
        {
            g_open = new TouchScreenKeyboard(text);
            return g_open;
        }

        internal static void ResetWorld() { g_open = null; }
    }

    public enum TouchScreenKeyboardType
    {
        Default = 0,
        ASCIICapable = 1,
        NumbersAndPunctuation = 2,
        URL = 3,
        NumberPad = 4,
        PhonePad = 5,
        NamePhonePad = 6,
        EmailAddress = 7
    }
}
