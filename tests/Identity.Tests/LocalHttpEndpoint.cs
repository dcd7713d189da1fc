/*
 * Gives tests an HTTP server on a free loopback port that records each request and answers with
 * the status and body chosen by the caller's function. The constructor binds a TcpListener to port
 * 0 to learn a free port, releases it, and starts an HttpListener on that prefix; a background
 * loop then handles one request per iteration. Requests is a concurrent queue because the loop
 * adds to it while tests read it from their own thread. Dispose closes the listener, which ends
 * the loop.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Identity.Tests
{
    /// <summary>
    /// A small HTTP endpoint on 127.0.0.1 that records each request and answers through the given function.
    /// </summary>
    public sealed class LocalHttpEndpoint : IDisposable
    {
        public sealed class Request
        {
            public string Method;
            public string PathAndQuery;
            public NameValueCollection Headers;
            public string Body;
        }

        private readonly HttpListener _listener = new HttpListener();
        private readonly Func<Request, (int Status, string Body)> _answer;

        public LocalHttpEndpoint(Func<Request, (int Status, string Body)> answer)
        {
            _answer = answer;
            // Port 0 asks the operating system for any free port; the probe is stopped at once so
            // HttpListener can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            // The loop is not awaited and runs until the listener closes.
            Task.Run(Loop);
        }

        public string Url { get; }

        public ConcurrentQueue<Request> Requests { get; } = new ConcurrentQueue<Request>();

        private async Task Loop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    // After Dispose, the pending GetContextAsync throws, and returning here ends
                    // the loop.
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }

                string body;
                // The whole body is read before the request is recorded, so a test never sees a
                // partial Body.
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    body = await reader.ReadToEndAsync();
                }

                var request = new Request
                {
                    Method = context.Request.HttpMethod,
                    PathAndQuery = context.Request.Url.PathAndQuery,
                    Headers = context.Request.Headers,
                    Body = body
                };
                // Recorded before the answer function runs, so the request is already visible once
                // the client has its reply.
                Requests.Enqueue(request);

                var (status, answer) = _answer(request);
                context.Response.StatusCode = status;
                // A null answer is sent as an empty body, and the content type is always JSON,
                // even for plain-text answers such as "no such thing".
                var bytes = Encoding.UTF8.GetBytes(answer ?? string.Empty);
                context.Response.ContentType = "application/json";
                await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
