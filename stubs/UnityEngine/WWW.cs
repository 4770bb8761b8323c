// Part of the stand-in for Unity's UnityEngine: WWW makes a real HTTP request in the background; a coroutine yields it until it is done.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWW : IDisposable
    {
        private static readonly HttpClient s_client = new HttpClient();
        private volatile bool m_isDone;
        private byte[] m_bytes = new byte[0];
        private string m_error;

        public WWW(string url)
        {
            this.url = url;
            Task.Run(async () =>
            {
                try
                {
                    using (var response = await s_client.GetAsync(url))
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
                m_isDone = true;
            });
        }

        public string url { get; private set; }

        public bool isDone
        {
            get { return m_isDone; }
        }

        public string error
        {
            get { return m_isDone ? m_error : null; }
        }

        public byte[] bytes
        {
            get { return m_isDone ? m_bytes : new byte[0]; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        /// <summary>The downloaded image; pixels are not decoded, a renderer is not rebuilt.</summary>
        public Texture2D texture
        {
            get { return m_isDone && m_error == null ? new Texture2D(2, 2) : null; }
        }

        public void Dispose()
        {
        }
    }
}
