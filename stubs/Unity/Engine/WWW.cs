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
    public class WWW
    {
        private static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        private readonly Task<byte[]> m_Task;

        /// <summary>Starts a GET of the url.</summary>
        public WWW(string url)
        {
            m_Task = Fetch(url);
        }

        /// <summary>The body of the answer, whatever its status; empty after a failure.</summary>
        private static async Task<byte[]> Fetch(string url)
        {
            try
            {
                using (HttpResponseMessage response = await s_Client.GetAsync(url).ConfigureAwait(false))
                {
                    return await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                }
            }
            catch (Exception)
            {
                return new byte[0];
            }
        }

        /// <summary>The body as UTF-8 text ("" while pending or after a failure).</summary>
        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        /// <summary>The body bytes (empty while pending or after a failure).</summary>
        public byte[] bytes
        {
            get { return m_Task.IsCompleted ? m_Task.Result : new byte[0]; }
        }

        /// <summary>Escapes a string for a URL query, form style (spaces as '+', others as %XX).</summary>
        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }

        /// <summary>Blocks until the answer is in (the client's 30 s timeout ends a request that hangs).</summary>
        internal void WaitUntilDone()
        {
            m_Task.Wait();
        }
    }
}
