// The frame loop of the Unity engine stand-in: runs frames, holds the scenes (an action that creates a
// scene's objects, by name) and the prefabs (by Resources path), and counts the exceptions that scripts threw.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Engine
    {
        private sealed class PendingLoad
        {
            public string name;
            public int index;
            public bool additive;
            public AsyncOperation op;
        }

        private static readonly List<KeyValuePair<string, Action>> s_scenes = new List<KeyValuePair<string, Action>>();
        private static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();
        private static GameObject s_prefabHolder;
        private static List<PendingLoad> s_pending = new List<PendingLoad>();
        private static string s_tempDataPath;
        private static bool s_quitSent;
        internal static int s_loadedLevel = -1;
        internal static string s_loadedLevelName = "";

        public static bool QuitRequested { get; internal set; }
        public static int ExceptionCount { get; private set; }
        public static string ResourcesPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        internal static bool HasPendingLoads { get { return s_pending.Count > 0; } }

        /// <summary>
        /// Destroys every object and starts a fresh world: no scenes, time 0, an empty persistent data folder, no
        /// layer collision set, no keyboard open, nothing pressed or typed for the GUI.
        /// </summary>
        public static void Reset()
        {
            World.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            s_scenes.Clear();
            s_prefabs.Clear();
            s_pending = new List<PendingLoad>();
            s_loadedLevel = -1;
            s_loadedLevelName = "";
            QuitRequested = false;
            s_quitSent = false;
            Time.Reset();
            ExceptionCount = 0;

            if (s_tempDataPath != null && Directory.Exists(s_tempDataPath))
            {
                try { Directory.Delete(s_tempDataPath, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
            }
            s_tempDataPath = Path.Combine(Path.GetTempPath(), "GamePersistentData-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(s_tempDataPath);
            Application.persistentDataPath = s_tempDataPath;
            PlayerPrefs.ResetWorld();
            Physics.ResetWorld();
            TouchScreenKeyboard.ResetWorld();
            GUIInput.BeginPass();
            GUIInput.EndPass();
        }

        public static void RegisterScene(string name, Action create)
        {
            for (int i = 0; i < s_scenes.Count; i++)
            {
                if (s_scenes[i].Key == name)
                {
                    s_scenes[i] = new KeyValuePair<string, Action>(name, create);
                    return;
                }
            }
            s_scenes.Add(new KeyValuePair<string, Action>(name, create));
        }

        /// <summary>
        /// The object that the project's prefab at that Resources path holds, built inactive (its components and
        /// the fields its inspector sets): Resources.Load gives it. It is kept active under an inactive holder
        /// that outlives scene loads, so it never runs itself and Instantiate makes live copies of it.
        /// </summary>
        public static void RegisterPrefab(string path, GameObject prefab)
        {
            if (s_prefabHolder == null)
            {
                s_prefabHolder = new GameObject("Prefabs");
                s_prefabHolder.SetActive(false);
                Object.DontDestroyOnLoad(s_prefabHolder);
            }
            prefab.transform.parent = s_prefabHolder.transform;
            prefab.SetActive(true);
            s_prefabs[path] = prefab;
        }

        internal static GameObject FindPrefab(string path)
        {
            GameObject prefab;
            return s_prefabs.TryGetValue(path, out prefab) ? prefab : null;
        }

        /// <summary>One frame: scene loads, Start, FixedUpdate, Update, coroutines and Invokes, LateUpdate, OnGUI, destroys.</summary>
        public static void Step()
        {
            Time.frameCount++;
            ProcessLoads();
            World.RunStarts();

            Time.s_fixedAccumulator += Time.Step * Time.timeScale;
            while (Time.s_fixedAccumulator + 1e-6 >= Time.fixedDeltaTime)
            {
                Time.s_fixedAccumulator -= Time.fixedDeltaTime;
                Time.s_inFixedUpdate = true;
                try { World.RunFixedUpdate(); }
                finally { Time.s_inFixedUpdate = false; }
            }

            World.RunUpdate();
            Coroutines.Tick();
            Invokes.Tick();
            World.RunLateUpdate();
            World.RunOnGUI();
            World.ProcessDestroys();

            SendQuitOnce();
            Time.s_time += Time.Step * Time.timeScale;
        }

        /// <summary>Runs that many frames, stopping early once Application.Quit was called.</summary>
        public static void Run(int frames)
        {
            for (int i = 0; i < frames && !QuitRequested; i++) Step();
            SendQuitOnce();
        }

        /// <summary>After Application.Quit, every script hears OnApplicationQuit once, at the end of the frame.</summary>
        private static void SendQuitOnce()
        {
            if (!QuitRequested || s_quitSent) return;
            s_quitSent = true;
            World.SendToAll(i => i.OnApplicationQuit, null);
        }

        /// <summary>Sends OnApplicationPause(paused) to every script, as the device does when the game goes to or comes back from the background.</summary>
        public static void SendApplicationPause(bool paused)
        {
            World.SendToAll(i => i.OnApplicationPause, new object[] { paused });
        }

        internal static void ReportException(Exception e, Object context)
        {
            ExceptionCount++;
            Debug.LogError(e.GetType().FullName + ": " + e.Message + Environment.NewLine + ScriptStackTrace(e), context);
        }

        /// <summary>The stack trace without the reflection frames through which the engine called the script.</summary>
        private static string ScriptStackTrace(Exception e)
        {
            if (e.StackTrace == null) return "";
            List<string> lines = new List<string>();
            foreach (string line in e.StackTrace.Split('\n'))
            {
                if (line.Contains("System.Reflection.") || line.Contains("InvokeStub_")) continue;
                lines.Add(line.TrimEnd('\r'));
            }
            return string.Join(Environment.NewLine, lines);
        }

        // ---- scenes ----

        internal static void QueueLoad(string name, int index, bool additive, AsyncOperation op)
        {
            s_pending.Add(new PendingLoad { name = name, index = index, additive = additive, op = op });
        }

        private static void ProcessLoads()
        {
            while (s_pending.Count > 0)
            {
                PendingLoad load = s_pending[0];
                s_pending.RemoveAt(0);
                Load(load);
            }
        }

        private static void Load(PendingLoad load)
        {
            int index = load.index;
            string name = load.name;
            if (name == null)
            {
                if (index < 0 || index >= s_scenes.Count)
                {
                    Debug.LogError("Level with index " + index + " couldn't be loaded: no scene is registered at that index.");
                    if (load.op != null) load.op.MarkDone();
                    return;
                }
                name = s_scenes[index].Key;
            }
            else
            {
                index = s_scenes.FindIndex(s => s.Key == name);
            }

            if (!load.additive) World.DestroyAll(true);
            if (index < 0)
            {
                Debug.Log("Scene '" + name + "' has nothing registered: loaded empty.");
            }
            else
            {
                try
                {
                    s_scenes[index].Value();
                }
                catch (Exception e)
                {
                    ReportException(e, null);
                }
            }
            if (!load.additive)
            {
                s_loadedLevel = index;
                s_loadedLevelName = name;
                Time.s_levelLoadTime = Time.s_time;
            }
            if (load.op != null) load.op.MarkDone();
            World.SendToAll(i => i.OnLevelWasLoaded, new object[] { index });
        }
    }
}
