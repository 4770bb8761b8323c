// Stand-in for the maker's game servers, which can't be had: one small HTTP server on this machine, at the address the build's
// settings (ApplicationSettings.json, "servers") name for them. Each service answers its own routes (CloudSaves.cs: Impala;
// Messages.cs: Kepler) and keeps what it stores in memory while the server runs.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace Services
{
    public sealed partial class GameServer : IDisposable
    {
        /// <summary>The address the settings name for the game's servers.</summary>
        public const string Address = "http://127.0.0.1:47613/";

        private readonly HttpListener m_listener = new HttpListener();
        private readonly object m_lock = new object();

        /// <summary>Host setting: the server is down for a while; each call is turned away (503) and what it keeps is kept.</summary>
        public bool Down { get; set; }

        public GameServer()
        {
            m_listener.Prefixes.Add(Address);
            m_listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            m_listener.Close();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = m_listener.GetContext();
                }
                catch (Exception)
                {
                    return; // The server was closed.
                }
                try
                {
                    string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    string reply;
                    if (Down)
                    {
                        context.Response.StatusCode = 503;
                        context.Response.Close();
                        continue;
                    }
                    lock (m_lock)
                    {
                        reply = AnswerCloudSaves(context.Request.HttpMethod, context.Request.Url.AbsolutePath, body)
                            ?? AnswerMessages(context.Request.HttpMethod, context.Request.Url.AbsolutePath, body);
                    }
                    byte[] bytes = Encoding.UTF8.GetBytes(reply ?? string.Empty);
                    context.Response.StatusCode = reply == null ? 404 : 200;
                    context.Response.ContentType = "application/json";
                    context.Response.KeepAlive = false;
                    context.Response.Close(bytes, false);
                }
                catch (Exception)
                {
                    // The client went away; serve the next request.
                }
            }
        }
    }
}
