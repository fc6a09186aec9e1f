// Stand-in for the Unity engine's WWW.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// A real GET of an http(s) URL on this machine (loopback only) or of a file URL, run in the background. A coroutine that yields it waits until it is
    /// done. error is null on success, else the reason ("404 Not Found", a connection failure...).
    /// </summary>
    public class WWW : IYieldWait, IDisposable
    {
        private static readonly HttpClient g_client = new HttpClient();

        private readonly Task m_task;
        private byte[] m_bytes;
        private string m_error;

        public string url { get; private set; }

        public WWW(string url)
        {
            this.url = url;
            m_task = Task.Run(() => Fetch(url));
        }

        private WWW(string url, string error)
        {
            this.url = url;
            m_error = error;
            m_task = Task.CompletedTask;
        }

        public bool isDone
        {
            get { return m_task.IsCompleted; }
        }

        public string error
        {
            get { return isDone ? m_error : null; }
        }

        /// <summary>The body, empty until done or when the request failed.</summary>
        public byte[] bytes
        {
            get { return isDone && m_bytes != null ? m_bytes : new byte[0]; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        /// <summary>No pixels are decoded: the texture has the size a PNG header gives, else Unity's 8x8 error image.</summary>
        public Texture2D texture
        {
            get
            {
                byte[] b = bytes;
                bool png = b.Length >= 24 && b[0] == 0x89 && b[1] == (byte)'P' && b[2] == (byte)'N' && b[3] == (byte)'G';
                Texture2D t = png ? new Texture2D(ReadBigEndian(b, 16), ReadBigEndian(b, 20)) : new Texture2D(8, 8);
                t.name = url;
                return t;
            }
        }

        /// <summary>No asset bundle format is read here, so there is never a bundle.</summary>
        public AssetBundle assetBundle
        {
            get { return null; }
        }

        /// <summary>No asset bundle can be read here: the load is done at once with an error.</summary>
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return new WWW(url, "AssetBundles are not supported by this engine stand-in: " + url);
        }

        public void Dispose()
        {
        }

        private async Task Fetch(string address)
        {
            try
            {
                Uri uri = new Uri(address);
                if (uri.IsFile)
                {
                    m_bytes = await File.ReadAllBytesAsync(uri.LocalPath);
                    return;
                }
                if (!uri.IsLoopback)
                {
                    throw new HttpRequestException("Host " + uri.Host + " is not reachable: only this machine (127.0.0.1) is.");
                }
                using (HttpResponseMessage response = await g_client.GetAsync(uri))
                {
                    m_bytes = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                m_error = e.Message;
            }
        }

        private static int ReadBigEndian(byte[] b, int offset)
        {
            return (b[offset] << 24) | (b[offset + 1] << 16) | (b[offset + 2] << 8) | b[offset + 3];
        }
    }
}
