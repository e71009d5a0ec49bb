// Stand-in for the hot-update CDN: a plain static file server on the loopback address that
// serves the files of one folder (GET path -> file bytes, 404 when missing).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Stubs.Cdn
{
    public sealed class CdnServer : IDisposable
    {
        private readonly string root;
        private readonly HttpListener listener = new HttpListener();
        private readonly List<string> requests = new List<string>();
        private Thread thread;

        public int Port { get; private set; }

        /// <summary>Milliseconds each answer waits first, as over a slow network (0: none).</summary>
        public int Delay { get; set; }

        public string BaseUrl { get { return "http://127.0.0.1:" + Port + "/"; } }

        /// <summary>The paths asked for so far, in order (a copy).</summary>
        public List<string> Requests { get { lock (requests) { return new List<string>(requests); } } }

        public CdnServer(string rootFolder, int port = 0)
        {
            root = Path.GetFullPath(rootFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            Port = port != 0 ? port : FreePort();
        }

        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Start()
        {
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true, Name = "CdnServer" };
            thread.Start();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; } // stopped
                try { Answer(ctx); }
                catch (Exception e) { Console.WriteLine("[CdnServer] " + e.Message); }
                finally { try { ctx.Response.Close(); } catch (Exception) { } }
            }
        }

        private void Answer(HttpListenerContext ctx)
        {
            string path = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath);
            lock (requests) { requests.Add(path); }
            if (Delay > 0) Thread.Sleep(Delay);
            string file = Path.GetFullPath(Path.Combine(root, path.TrimStart('/')));
            bool inside = file.StartsWith(root, StringComparison.Ordinal);
            if (ctx.Request.HttpMethod != "GET" || !inside || !File.Exists(file))
            {
                ctx.Response.StatusCode = 404;
                ctx.Response.ContentLength64 = 0;
                return;
            }
            byte[] data = File.ReadAllBytes(file);
            ctx.Response.StatusCode = 200;
            ctx.Response.ContentType = "application/octet-stream";
            ctx.Response.ContentLength64 = data.Length;
            ctx.Response.OutputStream.Write(data, 0, data.Length);
        }

        public void Dispose()
        {
            if (listener.IsListening) listener.Stop();
            listener.Close();
        }
    }
}
