// Stand-in for the Unity engine's Application.
namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath { get; internal set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "GamePersistentData");
    }
}
