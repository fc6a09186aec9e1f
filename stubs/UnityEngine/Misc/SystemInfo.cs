// Stand-in for the Unity engine's SystemInfo.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    /// <summary>Facts about this machine. There is no graphics device: it reports Unity's null device.</summary>
    public sealed class SystemInfo
    {
        private static string g_deviceUniqueIdentifier;

        /// <summary>SHA-1 hex of the machine id (or the host name where there is none): the same on every run on this machine.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (g_deviceUniqueIdentifier == null)
                {
                    string id = ReadFirstLine("/etc/machine-id") ?? Environment.MachineName;
                    byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(id));
                    g_deviceUniqueIdentifier = Convert.ToHexString(hash).ToLowerInvariant();
                }
                return g_deviceUniqueIdentifier;
            }
        }

        /// <summary>The product name the firmware gives, or "PC".</summary>
        public static string deviceModel
        {
            get { return ReadFirstLine("/sys/class/dmi/id/product_name") ?? "PC"; }
        }

        public static string graphicsDeviceName { get { return "Null Device"; } }
        public static string graphicsDeviceVendor { get { return ""; } }
        public static int processorCount { get { return Environment.ProcessorCount; } }

        private static string ReadFirstLine(string path)
        {
            try
            {
                string line = File.Exists(path) ? File.ReadAllLines(path)[0].Trim() : null;
                return string.IsNullOrEmpty(line) ? null : line;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
