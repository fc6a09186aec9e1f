// Stand-in for the Unity engine's Resources and TextAsset.
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// The project holds data files only (no art, no prefabs): Load gives a TextAsset for a file under
    /// Engine.ResourcesPath, the prefab registered for the path (Engine.RegisterPrefab) and, for any other
    /// GameObject path, a blank placeholder object (missing art) named after the path's last part.
    /// </summary>
    public sealed class Resources
    {
        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        /// <summary>
        /// The file at path, or else one whose name without its extension is the last part of path
        /// (Unity paths leave the extension off); failing that, when a GameObject may be given, the prefab
        /// registered for path or a blank placeholder kept for it; otherwise null.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            string file = systemTypeInstance.IsAssignableFrom(typeof(TextAsset)) ? FindFile(path) : null;
            if (file != null)
            {
                return new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
            }
            if (!systemTypeInstance.IsAssignableFrom(typeof(GameObject)))
            {
                return null;
            }
            GameObject prefab = Engine.FindPrefab(path);
            if (prefab == null)
            {
                prefab = new GameObject(Path.GetFileName(path));
                prefab.SetActive(false);
                Engine.RegisterPrefab(path, prefab);
            }
            return prefab;
        }

        /// <summary>Data files are read afresh on each Load and prefabs stay registered, so there is nothing to unload: the operation is done at once.</summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation(0);
            op.MarkDone();
            return op;
        }

        private static string FindFile(string path)
        {
            string root = Engine.ResourcesPath;
            if (string.IsNullOrEmpty(root) || string.IsNullOrEmpty(path))
            {
                return null;
            }
            string full = Path.Combine(root, path.Replace('\\', '/'));
            if (File.Exists(full))
            {
                return full;
            }
            string dir = Path.GetDirectoryName(full);
            string name = Path.GetFileName(full);
            if (!Directory.Exists(dir))
            {
                return null;
            }
            return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
                .FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name);
        }
    }

    /// <summary>A data file's contents.</summary>
    public class TextAsset : Object
    {
        private readonly byte[] m_bytes;

        internal TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            m_bytes = bytes;
        }

        /// <summary>The contents read as UTF-8 (a byte order mark is dropped).</summary>
        public string text
        {
            get
            {
                using (StreamReader reader = new StreamReader(new MemoryStream(m_bytes), Encoding.UTF8, true))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        public byte[] bytes
        {
            get { return (byte[])m_bytes.Clone(); }
        }
    }
}
