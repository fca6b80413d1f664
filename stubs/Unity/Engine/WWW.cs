// Stand-in for the Unity engine's WWW: a real HTTP GET with System.Net.Http, started by the constructor. A coroutine
// that yields a pending WWW makes Player.Step wait in real time until the answer is in (at most 30 s, then it
// fails with an empty text), so game time never runs ahead of a reply.
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>An HTTP GET request and its answer.</summary>
    public class WWW : IDisposable
    {
        private static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        private readonly Task m_Task;
        private volatile bool m_Done;
        private byte[] m_Bytes = new byte[0];
        private string m_Error;

        /// <summary>Starts a GET of the url.</summary>
        public WWW(string url)
        {
            m_Task = Fetch(url);
        }

        private async Task Fetch(string url)
        {
            try
            {
                using (HttpResponseMessage response = await s_Client.GetAsync(url).ConfigureAwait(false))
                {
                    m_Bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception ex)
            {
                m_Bytes = new byte[0];
                m_Error = ex is TaskCanceledException ? "Request timeout" : ex.Message;
            }
            finally
            {
                m_Done = true;
            }
        }

        /// <summary>True once the answer (or the failure) is in.</summary>
        public bool isDone
        {
            get { return m_Done; }
        }

        /// <summary>The body as UTF-8 text ("" while pending or after a failure).</summary>
        public string text
        {
            get { return m_Done ? Encoding.UTF8.GetString(m_Bytes) : ""; }
        }

        /// <summary>The body bytes (empty while pending or after a failure).</summary>
        public byte[] bytes
        {
            get { return m_Done ? m_Bytes : new byte[0]; }
        }

        /// <summary>Null on success, else what went wrong.</summary>
        public string error
        {
            get { return m_Done ? m_Error : null; }
        }

        /// <summary>Escapes a string for a URL query, form style (spaces as '+', others as %XX).</summary>
        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }

        /// <summary>Blocks until the answer is in (at most about 30 s; then the request counts as failed).</summary>
        internal void WaitUntilDone()
        {
            if (m_Done) return;
            if (!m_Task.Wait(TimeSpan.FromSeconds(31)) && !m_Done)
            {
                m_Bytes = new byte[0];
                m_Error = "Request timeout";
                m_Done = true;
            }
        }

        public void Dispose()
        {
        }
    }
}
