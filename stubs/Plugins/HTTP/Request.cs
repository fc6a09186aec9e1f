// Stand-in for the HTTP request library (third-party, namespace HTTP) that the game's server code uses:
// a Request is sent for real in the background through HttpClient; isDone turns true when it ends, with
// a response (status, Text, Bytes) or, when it could not be sent or answered, an exception and no
// response. Only this machine is reached: a request to any host but the loopback one (127.0.0.1,
// localhost, ::1) fails without leaving the machine.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace HTTP
{
    public class Request
    {
        private static readonly HttpClient g_client = new HttpClient();

        private readonly string m_method;
        private readonly string m_uri;
        private readonly byte[] m_bytes;
        private readonly List<KeyValuePair<string, string>> m_headers = new List<KeyValuePair<string, string>>();
        private volatile bool m_isDone;
        private Response m_response;
        private Exception m_exception;

        public Request(string method, string uri)
            : this(method, uri, null)
        {
        }

        public Request(string method, string uri, byte[] bytes)
        {
            m_method = method;
            m_uri = uri;
            m_bytes = bytes;
        }

        /// <summary>True once the request has been answered or has failed.</summary>
        public bool isDone
        {
            get { return m_isDone; }
        }

        /// <summary>The answer, or null while running and when the request failed.</summary>
        public Response response
        {
            get { return m_isDone ? m_response : null; }
        }

        /// <summary>Why the request failed, or null.</summary>
        public Exception exception
        {
            get { return m_isDone ? m_exception : null; }
        }

        public void AddHeader(string name, string value)
        {
            m_headers.Add(new KeyValuePair<string, string>(name, value));
        }

        /// <summary>Starts the request in the background; poll isDone.</summary>
        public void Send()
        {
            m_isDone = false;
            m_response = null;
            m_exception = null;
            Task.Run(Run);
        }

        private async Task Run()
        {
            try
            {
                Uri uri = new Uri(m_uri);
                if (!uri.IsLoopback)
                {
                    throw new HttpRequestException("Host " + uri.Host + " is not reachable: only this machine (127.0.0.1) is.");
                }

                using (HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(m_method), uri))
                {
                    if (m_bytes != null)
                    {
                        message.Content = new ByteArrayContent(m_bytes);
                    }

                    foreach (KeyValuePair<string, string> header in m_headers)
                    {
                        // Content headers (Content-Type) belong to the body; a request without one drops them.
                        if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
                        {
                            message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                    }

                    using (HttpResponseMessage answer = await g_client.SendAsync(message).ConfigureAwait(false))
                    {
                        byte[] body = await answer.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        m_response = new Response((int)answer.StatusCode, body);
                    }
                }
            }
            catch (Exception e)
            {
                m_exception = e;
            }
            m_isDone = true;
        }
    }

    /// <summary>The server's answer to a Request.</summary>
    public class Response
    {
        private readonly int m_status;
        private readonly byte[] m_bytes;

        public Response(int status, byte[] bytes)
        {
            m_status = status;
            m_bytes = bytes ?? new byte[0];
        }

        /// <summary>The HTTP status code, e.g. 200.</summary>
        public int status
        {
            get { return m_status; }
        }

        public byte[] Bytes
        {
            get { return m_bytes; }
        }

        /// <summary>The body as UTF-8 text.</summary>
        public string Text
        {
            get { return System.Text.Encoding.UTF8.GetString(m_bytes); }
        }
    }
}
