using System;
using System.IO;
using System.Security.Cryptography;

/// <summary>
/// Turns save data, and the cloud password kept for the next login, into text that can sit in
/// PlayerPrefs and back: AES over the bytes, then base 64. AsyncGameSaver calls it from a worker
/// thread, so it keeps no state between calls.
/// </summary>
public class Encryption
{
    static byte[] KEY = new byte[32];   // placeholder key

    static byte[] IV = new byte[16];    // placeholder IV

    private static Encryption g_instance = null;

    public static Encryption Instance()
    {
        if (g_instance == null)
        {
            g_instance = new Encryption();
        }

        return g_instance;
    }

    public string EncryptToString(byte[] data)
    {
        using (Aes aes = Aes.Create())
        {
            using (ICryptoTransform encryptor = aes.CreateEncryptor(KEY, IV))
            {
                byte[] encrypted = encryptor.TransformFinalBlock(data, 0, data.Length);
                return Convert.ToBase64String(encrypted);
            }
        }
    }

    /// <summary>
    /// The reverse of EncryptToString. Text that was not made by it throws (FormatException or
    /// CryptographicException), which the callers treat as no data.
    /// </summary>
    public byte[] DecryptFromString(string text)
    {
        byte[] encrypted = Convert.FromBase64String(text);

        using (Aes aes = Aes.Create())
        {
            using (ICryptoTransform decryptor = aes.CreateDecryptor(KEY, IV))
            {
                return decryptor.TransformFinalBlock(encrypted, 0, encrypted.Length);
            }
        }
    }
}
