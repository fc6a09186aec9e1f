// Stand-in for the Google Play expansion-file (OBB) downloader plug-in (third-party): off Android, which
// this always is (Application.platform is a desktop value), it reports so, has no expansion-file folder,
// and fetches nothing.
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
    private static string g_publicKey;

    public static void Init(string publicKey)
    {
        g_publicKey = publicKey;
    }

    public static bool RunningOnAndroid()
    {
        return Application.platform == RuntimePlatform.Android;
    }

    /// <summary>The folder expansion files are kept in, or null when there is none (off Android).</summary>
    public static string GetExpansionFilePath()
    {
        return null;
    }

    /// <summary>The main expansion file (main.*.obb) in the folder, or null when it is not there.</summary>
    public static string GetMainOBBPath(string expansionFilePath)
    {
        if (string.IsNullOrEmpty(expansionFilePath) || !Directory.Exists(expansionFilePath))
        {
            return null;
        }
        string[] files = Directory.GetFiles(expansionFilePath, "main.*.obb");
        return files.Length > 0 ? files[0] : null;
    }

    /// <summary>Starts the download of the expansion file; off Android there is nothing to fetch from.</summary>
    public static void FetchOBB()
    {
        Debug.LogWarning("GooglePlayDownloader: not running on Android, no expansion file to fetch.");
    }
}
