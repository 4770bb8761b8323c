// Part of the stand-in for Unity's UnityEngine: WWW makes a real HTTP request in the background; a coroutine yields it until it is done.
// Only this machine is reached: the host maps outside host names to local addresses (Hosts); other outside addresses fail.
// WWWForm holds a form that nothing posts here.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWW : IDisposable
    {
        private static readonly HttpClient s_client = new HttpClient();

        /// <summary>Host setting: outside host names and the local addresses that answer for them (e.g. "http://127.0.0.1:8080").</summary>
        public static readonly Dictionary<string, string> Hosts = new Dictionary<string, string>();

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
                    using (var response = await s_client.GetAsync(Resolve(url)))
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

        private static string Resolve(string url)
        {
            var uri = new Uri(url);
            string address;
            if (Hosts.TryGetValue(uri.Host, out address))
            {
                return address + uri.PathAndQuery;
            }
            if (!uri.IsLoopback)
            {
                throw new HttpRequestException("Could not resolve host: " + uri.Host);
            }
            return url;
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

    public sealed class WWWForm
    {
        public void AddField(string fieldName, string value)
        {
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName)
        {
        }
    }
}
