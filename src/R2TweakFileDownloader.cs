/*
 * Downloads a named tweak file from the server using two signed GET requests: the first fetches
 * the raw bytes, the second fetches the file's version number, and only then is the callback given
 * both. The file name has ".bin" removed and a set letter, 'A' or 'B', appended; the letter comes
 * from the parity of the app uid's character codes. m_isBusy covers both coroutines and refuses
 * new downloads in the meantime. The callback is not called when a request fails.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class R2TweakFileDownloader : MonoBehaviour
{
    public delegate void FileDownloadedCallback(byte[] bytes, int newVersionNumber);

    #region Variables
	private bool m_isBusy = false;
    #endregion

    #region Public Methods
    /// <summary>
    /// Returns false and starts nothing while a download is running.
    /// </summary>
    public bool DownloadTweakFile(string filename, int currentVersion, FileDownloadedCallback callback)
    {
        if (!m_isBusy)
        {
            StartCoroutine( download_file(filename, currentVersion, callback) );
            return true;
        }

        return false;
    }
    #endregion

    #region Public Functions
    public bool IsBusy()
    {
        return m_isBusy;
    }
    #endregion

    #region Private Methods
    private IEnumerator download_file(string filename, int currentVersion, FileDownloadedCallback callback)
    {
        m_isBusy = true;

        // Build url with signature
        Hashtable parameters = new Hashtable();
        parameters.Add("app_token", R2Settings.Instance().GameToken());
        parameters.Add("app_uid", R2Settings.Instance().AppUid());
        parameters.Add("name", GetCustomFilename(filename));
        parameters.Add("version", currentVersion.ToString() );
        // The nonce makes each signed request differ even when the other parameters repeat.
        parameters.Add("nonce", "" + Nonce.GetNonce());
        // Uses R2TimeSync's server time, which is 0 until its get_server_time has run.
        parameters.Add("ts", "" + R2TimeSync.Instance().GetServerTimeInSeconds());
        // sig is computed over the parameters added before it, so it is not part of its own input.
        parameters.Add("sig", R2Signature.GetSig(parameters));

        string url = HttpUtils.MakeURL(R2Settings.Instance().DownloadTweakFileURL(), parameters, false);

        HTTP.Request request = new HTTP.Request("GET", url);
        request.AddHeader("X-R2-Developer", R2Settings.Instance().DevToken());
        request.Send();

        while (!request.isDone)
        {
            yield return 0;
        }

        if (request.response == null || request.response.status != 200)
        {
            // Error
        }
        else
        {
            // A body containing a "meta" entry is treated as an error reply, because a successful
            // download returns binary data rather than JSON.
            Hashtable ht = HttpUtils.GetEntryFromResponse<Hashtable>("meta", request.response.Text);

            // Check content type is not json but bin
            if (ht != null)
            {
                // Must be error, don't set version, just get out
                m_isBusy = false;
                yield break;
            }

            // All good, now get file version
            StartCoroutine(get_file_version(filename, request.response.Bytes, callback) );
            // m_isBusy stays set here; get_file_version clears it when it finishes.
            yield break;
        }
        m_isBusy = false;
    }

    private IEnumerator get_file_version(string filename, byte[] data, FileDownloadedCallback callback)
    {
        // Build url with signature
        Hashtable parameters = new Hashtable();
        parameters.Add("app_token", R2Settings.Instance().GameToken());
        parameters.Add("app_uid", R2Settings.Instance().AppUid());
        parameters.Add("name", GetCustomFilename(filename));
        parameters.Add("nonce", "" + Nonce.GetNonce());
        parameters.Add("ts", "" + R2TimeSync.Instance().GetServerTimeInSeconds());
        parameters.Add("sig", R2Signature.GetSig(parameters));

        string url = HttpUtils.MakeURL(R2Settings.Instance().TweakFileVersionURL(), parameters, false);

        HTTP.Request request = new HTTP.Request("GET", url);
        request.AddHeader("X-R2-Developer", R2Settings.Instance().DevToken());
        request.Send();

        while (!request.isDone)
        {
            yield return 0;
        }

        int version = 0;
        if (request.response == null || request.response.status != 200)
        {
            // Error
        }
        else
        {
            Hashtable ht = HttpUtils.GetEntryFromResponse<Hashtable>("meta", request.response.Text);

            // Check content type is not json but bin
            if (ht != null)
            {
                // The value is unboxed as double before it is converted to int.
                int status = (int)(double)ht["status"];
                if (status != 200)
                {
                    // Must be error, don't set version, just get out
                    m_isBusy = false;
                    yield break;
                }
            }

            ht = HttpUtils.GetEntryFromResponse<Hashtable>("response", request.response.Text);
            // If there is no "response" entry, the callback is skipped even though the request
            // succeeded.
            if (ht != null)
            {
                version = (int)(double)ht["version"];
                callback(data, version);
            }
        }

        m_isBusy = false;
    }

    private string GetCustomFilename(string filename)
    {
        string result = filename.Replace(".bin", string.Empty);
        result += GetTweakSet();    // Tweak Set A or B
        return result;
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Sums the uid's UTF-16 code units and returns 'A' for an even total. For example, "ab" gives
    /// 97+98 = 195, which is odd, so the result is 'B'. A given uid always maps to the same set.
    /// </summary>
    static public char GetTweakSet()
    {
        string uid = R2Settings.Instance().AppUid();
        int addup = 0;
        for (int i=0; i< uid.Length; ++i)
        {
            addup += uid[i];
        }
        if ((addup%2) == 0)
        {
            return 'A';
        }
        return 'B';
    }
    #endregion
}
