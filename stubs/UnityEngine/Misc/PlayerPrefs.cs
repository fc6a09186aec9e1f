// Stand-in for the Unity engine's PlayerPrefs.
namespace UnityEngine
{
    public static class PlayerPrefs
    {
        /// <summary>Called by Engine.Reset: forget the loaded keys (they are read again from persistentDataPath).</summary>
        internal static void ResetWorld() { }
    }
}
