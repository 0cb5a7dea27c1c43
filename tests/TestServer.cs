// Test helper: a small HTTP server on 127.0.0.1 that answers each request through the test's handler.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace DalsaBex.Tests
{
    sealed class TestServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public TestServer(Action<HttpListenerContext> handle)
        {
            // Binding port 0 on loopback lets the operating system pick a free port, which is read
            // and then released so the HttpListener prefix can claim it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext context;
                    // GetContext throws once Dispose closes the listener, which ends this
                    // background accept loop.
                    try { context = listener.GetContext(); } catch { return; }
                    ThreadPool.QueueUserWorkItem(state =>
                    {
                        // Each request runs on the thread pool. A handler that throws becomes
                        // status 500, and the response is closed either way, with close errors
                        // ignored.
                        try { handle(context); } catch { context.Response.StatusCode = 500; }
                        try { context.Response.Close(); } catch { }
                    });
                }
            }) { IsBackground = true }.Start();
        }

        public string Url { get; private set; }

        public static string Body(HttpListenerContext context)
        {
            using (var reader = new StreamReader(context.Request.InputStream))
                return reader.ReadToEnd();
        }

        public static void Answer(HttpListenerContext context, int status, string body)
        {
            // The status is set before writing because HttpListener sends headers with the first
            // body bytes. The body is UTF-8, and the server loop closes the response after the
            // handler returns.
            context.Response.StatusCode = status;
            var bytes = Encoding.UTF8.GetBytes(body);
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
