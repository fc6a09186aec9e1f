/*
 * Saves and loads a game by passing a SerialisedData object through BinaryFormatter, zlib
 * compression and Rijndael encryption with the fixed static KEY and IV. Writing uses that order,
 * and reading reverses it. The actual values come from a caller's callback, which is kept in the
 * static g_callback and invoked from GetObjectData when saving and from the deserialising
 * constructor when loading. Because that callback and g_lastOperationSuccessful are static, only
 * one save or load can run at a time, and a call made while g_callback is set returns false.
 */
using System;
using System.IO;

// Save sterialisation
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;

public class DataSerialisationTool
{
    static byte[] KEY = new byte[32];   // placeholder key

    static byte[] IV = new byte[16];    // placeholder IV

    public delegate bool SerialiseDataCallback(SerializationInfo info);

    [Serializable]
    public class SerialisedData : ISerializable
    {
        /// <summary>
        /// Set for the length of a Save or Load and reset afterwards; a non-null value makes new
        /// calls return false.
        /// </summary>
        public static SerialiseDataCallback g_callback = null;
        public static bool          g_lastOperationSuccessful = true;

        public SerialisedData() {}

        /// <summary>
        /// BinaryFormatter calls this during Deserialize; the callback reads values from info, and
        /// its return value becomes the result of Load.
        /// </summary>
        public SerialisedData(SerializationInfo info, StreamingContext ctxt)
        {
            g_lastOperationSuccessful = g_callback(info);
        }

        /// <summary>
        /// BinaryFormatter calls this during Serialize; the callback writes values into info, and
        /// its return value becomes the result of Save.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            g_lastOperationSuccessful = g_callback(info);
        }
    }

    public static bool Save(string fileName, SerialiseDataCallback saveCallback)
    {
        try
        {
            if (SerialisedData.g_callback == null)
            {
                SerialisedData.g_callback = saveCallback;

                SerialisedData save = new SerialisedData();

                RijndaelManaged aesProvider = new RijndaelManaged();

                // The nested usings dispose from the inside out: the ZlibStream flushes its
                // compressed data into the CryptoStream, which then writes its final block to the
                // file.
                using (Stream rawStream = File.Create(fileName))
                {
                    using (CryptoStream cryptoStream = new CryptoStream(rawStream, aesProvider.CreateEncryptor(KEY, IV), CryptoStreamMode.Write))
                    {
                        using (Ionic.Zlib.ZlibStream blockStream = new Ionic.Zlib.ZlibStream(cryptoStream, Ionic.Zlib.CompressionMode.Compress, Ionic.Zlib.CompressionLevel.BestCompression))
                        {
                            BinaryFormatter bf = new BinaryFormatter();
                            bf.Serialize(blockStream, save); 
                        }
                    }
                }

                // Cleared before returning so that a later Save or Load can go ahead.
                SerialisedData.g_callback = null;

                return SerialisedData.g_lastOperationSuccessful;
            }

            // Reached when another operation holds g_callback; that callback is left as it is.
            return false;
        }
        catch(Exception e)
        {
            UnityEngine.Debug.LogWarning("Exception caught while trying to save game "+e.ToString());
        }

        SerialisedData.g_callback = null;

        return false;
    }

    /// <summary>
    /// VersionDeserializationBinder2
    /// Only for serialising DataSerialistionTool.SerialisedData
    /// </summary>
    public sealed class VersionDeserializationBinder2 : SerializationBinder
    {
        public VersionDeserializationBinder2() { }

        /// <summary>
        /// Ignores the assembly name recorded in the stream and resolves the type name against the
        /// executing assembly, so saved data still binds if that assembly's name changes. Returns
        /// null when either name is empty.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            if (!string.IsNullOrEmpty(assemblyName) && !string.IsNullOrEmpty(typeName))
            {
                Type typeToDeserialize = null;
                assemblyName = System.Reflection.Assembly.GetExecutingAssembly().FullName;

                // The following line of code returns the type.
                typeToDeserialize = Type.GetType(String.Format("{0}, {1}",
                    typeName, assemblyName));

                return typeToDeserialize;
            }

            return null;
        }
    }

    public static bool Load(Stream stream, SerialiseDataCallback loadCallback)
    {
        try
        {
            if (SerialisedData.g_callback == null)
            {
                SerialisedData.g_callback = loadCallback;

                RijndaelManaged aesProvider = new RijndaelManaged();

                using (CryptoStream cryptoStream = new CryptoStream(stream, aesProvider.CreateDecryptor(KEY, IV), CryptoStreamMode.Read))
                {
                    using (Ionic.Zlib.ZlibStream blockStream = new Ionic.Zlib.ZlibStream(cryptoStream, Ionic.Zlib.CompressionMode.Decompress))
                    {
                        BinaryFormatter bf = new BinaryFormatter();
                        bf.Binder = new VersionDeserializationBinder2();
                        bf.Deserialize(blockStream);
                    }
                }

                // Closes the stream the caller passed in once deserialising succeeds.
                stream.Close();

                SerialisedData.g_callback = null;

                return SerialisedData.g_lastOperationSuccessful;
            }

            return false;
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogWarning("Exception caught while trying to load game "+e.ToString());
        }

        SerialisedData.g_callback = null;

        return false;
    }

    public static bool Load(string fileName, SerialiseDataCallback loadCallback)
    {
        try
        {
            // The open file is handed to Load(Stream), which closes it when loading succeeds.
            Stream file = File.Open(fileName, FileMode.Open);
            return Load(file, loadCallback);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogWarning("Exception caught while trying to load game " + e.ToString());
        }

        SerialisedData.g_callback = null;

        return false;
    }
}
