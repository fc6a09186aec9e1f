using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The stored image of one profile slot, kept under the save manager's object. Its object's name is
/// its key: AsyncGameSaver stores the image in PlayerPrefs under it (compressed, then encrypted),
/// and the cloud backup sends it under it (compressed). ProfileManager refreshes the image each
/// time it writes or reads the slot's file.
/// </summary>
public class PersistantGameObject : MonoBehaviour
{
    public int m_slot = 0;

    private byte[] m_data = new byte[0];

    /// <summary>
    /// A stream over the image as last read.
    /// </summary>
    public MemoryStream GetSaveStream()
    {
        MemoryStream stream = new MemoryStream(m_data.Length);
        stream.Write(m_data, 0, m_data.Length);
        stream.Position = 0;
        return stream;
    }

    /// <summary>
    /// Takes the image from storage: the slot's profile file, or, when the file is gone, the copy
    /// AsyncGameSaver left in PlayerPrefs, which then becomes the profile file again. With neither,
    /// the image is empty.
    /// </summary>
    public void Read()
    {
        string path = ProfileManager.GetProfilePath(m_slot);

        if (File.Exists(path))
        {
            m_data = File.ReadAllBytes(path);
            return;
        }

        m_data = new byte[0];

        if (PlayerPrefs.HasKey(name))
        {
            try
            {
                byte[] compressed = Encryption.Instance().DecryptFromString(PlayerPrefs.GetString(name));
                m_data = Decompress(compressed);
                WriteProfileFile(path);
            }
            catch (Exception e)
            {
                Debug.LogWarning("Saved copy of " + name + " could not be read: " + e.Message);
                m_data = new byte[0];
            }
        }
    }

    /// <summary>
    /// Takes an image from compressed bytes (as the cloud backup sends it), makes it the slot's
    /// profile file and has ProfileManager load it into the game.
    /// </summary>
    public void ReadBytes(byte[] bytes)
    {
        m_data = Decompress(bytes);
        WriteProfileFile(ProfileManager.GetProfilePath(m_slot));

        if (ProfileManager.Instance() != null)
        {
            ProfileManager.Instance().Load(m_slot);
        }
    }

    /// <summary>
    /// Forgets the image and its PlayerPrefs copy, as when the profile is deleted.
    /// </summary>
    public void Clear()
    {
        m_data = new byte[0];
        PlayerPrefs.DeleteKey(name);
    }

    private void WriteProfileFile(string path)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, m_data);
    }

    /// <summary>
    /// Unpacks zlib data. Bytes after the end of the zlib data (the unused tail of a stream buffer,
    /// or base 64 padding) are ignored.
    /// </summary>
    private static byte[] Decompress(byte[] bytes)
    {
        using (MemoryStream source = new MemoryStream(bytes))
        {
            using (Ionic.Zlib.ZlibStream inStream = new Ionic.Zlib.ZlibStream(source, Ionic.Zlib.CompressionMode.Decompress))
            {
                using (MemoryStream result = new MemoryStream())
                {
                    inStream.CopyTo(result);
                    return result.ToArray();
                }
            }
        }
    }
}
