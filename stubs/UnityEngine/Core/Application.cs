// Stand-in for the Unity engine's Application: a desktop player; level loading goes through Engine's scenes.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath { get; internal set; } = Path.Combine(Path.GetTempPath(), "GamePersistentData");
        public static string dataPath { get { return Path.Combine(AppContext.BaseDirectory, "Data"); } }
        public static string unityVersion { get { return "4.3.4f1"; } }
        /// <summary>
        /// Always LinuxPlayer in this stub, unlike Unity, which reports the platform the player
        /// really runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        /// <summary>
        /// Always English in this stub, unlike Unity, which reports the operating system's
        /// language.
        /// </summary>
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static bool isEditor { get { return false; } }
        public static int targetFrameRate { get; set; } = -1;

        public static int loadedLevel { get { return Engine.s_loadedLevel; } }
        public static string loadedLevelName { get { return Engine.s_loadedLevelName; } }
        public static bool isLoadingLevel { get { return Engine.HasPendingLoads; } }

        public static void LoadLevel(string name) { Engine.QueueLoad(name, -1, false, null); }
        public static void LoadLevel(int index) { Engine.QueueLoad(null, index, false, null); }
        public static void LoadLevelAdditive(string name) { Engine.QueueLoad(name, -1, true, null); }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            AsyncOperation op = new AsyncOperation();
            Engine.QueueLoad(name, -1, false, op);
            return op;
        }

        public static AsyncOperation LoadLevelAdditiveAsync(string name)
        {
            AsyncOperation op = new AsyncOperation();
            Engine.QueueLoad(name, -1, true, op);
            return op;
        }

        public static void Quit() { Engine.QuitRequested = true; }

        /// <summary>
        /// This stub only logs the URL, unlike Unity, which opens it with the system's browser.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public enum SystemLanguage
    {
        English = 10,
        French = 14,
        German = 15,
        Italian = 21,
        Spanish = 34,
        Unknown = 42
    }
}
