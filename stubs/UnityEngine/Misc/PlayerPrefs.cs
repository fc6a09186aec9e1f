// Stand-in for the Unity engine's PlayerPrefs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Keys with an int or string value, kept in the file PlayerPrefs.txt under
    /// Application.persistentDataPath. The file is read on first use and written on every change, so a run that
    /// ends without Save keeps its keys too. A Get of a key held as another type gives the default, as in Unity.
    /// </summary>
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.txt";
        private static readonly object g_lock = new object();
        private static Dictionary<string, object> g_keys;

        public static bool HasKey(string key)
        {
            lock (g_lock)
            {
                return Keys().ContainsKey(key);
            }
        }

        public static void DeleteKey(string key)
        {
            lock (g_lock)
            {
                if (Keys().Remove(key))
                {
                    Write();
                }
            }
        }

        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }

        /// <summary>Every change is written at once, so there is nothing left to write.</summary>
        public static void Save()
        {
        }

        /// <summary>Called by Engine.Reset: forget the loaded keys (they are read again from persistentDataPath).</summary>
        internal static void ResetWorld()
        {
            lock (g_lock)
            {
                g_keys = null;
            }
        }

        private static T Get<T>(string key, T defaultValue)
        {
            lock (g_lock)
            {
                object value;
                return Keys().TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
            }
        }

        private static void Set(string key, object value)
        {
            lock (g_lock)
            {
                Keys()[key] = value;
                Write();
            }
        }

        private static string FilePath()
        {
            return Path.Combine(Application.persistentDataPath, FileName);
        }

        /// <summary>One key a line: type letter (i, s), escaped key, escaped value, separated by tabs.</summary>
        private static Dictionary<string, object> Keys()
        {
            if (g_keys != null)
            {
                return g_keys;
            }
            g_keys = new Dictionary<string, object>();
            string path = FilePath();
            if (!File.Exists(path))
            {
                return g_keys;
            }
            foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3)
                {
                    continue;
                }
                string key = Uri.UnescapeDataString(parts[1]);
                string text = Uri.UnescapeDataString(parts[2]);
                switch (parts[0])
                {
                    case "i": g_keys[key] = int.Parse(text, CultureInfo.InvariantCulture); break;
                    case "s": g_keys[key] = text; break;
                }
            }
            return g_keys;
        }

        private static void Write()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> pair in g_keys)
            {
                string type = pair.Value is int ? "i" : "s";
                string text = Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                sb.Append(type).Append('\t').Append(Uri.EscapeDataString(pair.Key)).Append('\t').Append(Uri.EscapeDataString(text)).Append('\n');
            }
            string path = FilePath();
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, sb.ToString(), Encoding.UTF8);
        }
    }
}
