// Stand-in for the Unity engine's Screen.
namespace UnityEngine
{
    /// <summary>A fixed 1024x768 window; the other settings are held.</summary>
    public sealed class Screen
    {
        public static int width { get { return 1024; } }
        public static int height { get { return 768; } }
        public static int sleepTimeout { get; set; } = -2;
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; } = true;
    }
}
