/*
 * Provides the shared plumbing for the connectivity tests. A module initializer points the
 * registry and window-state environment variables at a fresh temporary folder before any test runs
 * and removes that folder when the process exits. RunOnUiThread runs an async function on a
 * dedicated thread whose SynchronizationContext queues every posted continuation and pumps the
 * queue until the task finishes. LocalServer is an HttpListener on a loopback port obtained from
 * ClosedPort, and its route table can be changed while it serves. ListLogger records only error
 * messages.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.ConnectivityCheck;
using Xunit;

// The tests share the registry store folder and the process-wide default proxy.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ConnectivityCheckUI.Tests
{
    internal static class TestEnvironment
    {
        /// <summary>Keeps the registry store of this test run in a folder of its own.</summary>
        [ModuleInitializer]
        internal static void Initialize()
        {
            // The eight hex characters from a new Guid give each run its own folder under the temp
            // path.
            var root = Path.Combine(Path.GetTempPath(), "connectivitycheckui-tests-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Environment.SetEnvironmentVariable("OBROTRO_REGISTRY_ROOT", Path.Combine(root, "registry"));
            Environment.SetEnvironmentVariable("OBROTRO_WINDOWS_STATE_DIR", Path.Combine(root, "windows"));
            // Only an IOException is swallowed, for example when a file is still open; in that
            // case the folder is left behind.
            AppDomain.CurrentDomain.ProcessExit += (sender, args) =>
            {
                try
                {
                    Directory.Delete(root, true);
                }
                catch (IOException)
                {
                }
            };
        }

        /// <summary>
        /// Runs the function on one thread with a synchronization context that keeps every continuation on it, as the WPF
        /// dispatcher does: the result view models may only be read on the thread that made them.
        /// </summary>
        internal static T RunOnUiThread<T>(Func<Task<T>> function)
        {
            // Both variables are written by the worker thread and read only after Join, so no
            // extra synchronization is needed.
            T result = default;
            Exception error = null;
            var thread = new Thread(() =>
            {
                var context = new SingleThreadContext();
                SynchronizationContext.SetSynchronizationContext(context);
                try
                {
                    // The context is installed before the function starts, so each await inside it
                    // captures this context and posts its continuation to the queue.
                    var task = function();
                    // The completion signal runs on the thread pool, not through the queue. It
                    // ends the pump once the queue drains, even if the task finished
                    // synchronously.
                    task.ContinueWith(_ => context.Complete(), TaskScheduler.Default);
                    context.RunUntilComplete();
                    // GetResult rethrows the task's own exception rather than an
                    // AggregateException. The catch stores it so the caller's thread can throw it
                    // again.
                    result = task.GetAwaiter().GetResult();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            });
            thread.Start();
            thread.Join();
            if (error != null)
            {
                throw error;
            }

            return result;
        }

        /// <summary>A port on 127.0.0.1 that nothing listens on.</summary>
        internal static int ClosedPort()
        {
            // Port 0 asks the system for a free port. Stopping the listener leaves that port with
            // nothing listening, and LocalServer then takes it for itself.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private sealed class SingleThreadContext : SynchronizationContext
        {
            private readonly BlockingCollection<(SendOrPostCallback, object)> _queue = new BlockingCollection<(SendOrPostCallback, object)>();

            /// <summary>
            /// Posted callbacks are queued in order and run later on the pumping thread, never
            /// inline.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state) => _queue.Add((d, state));

            public void Complete() => _queue.CompleteAdding();

            public void RunUntilComplete()
            {
                // GetConsumingEnumerable blocks while the queue is empty. It ends only after
                // Complete has been called and every queued callback has run.
                foreach (var (callback, state) in _queue.GetConsumingEnumerable())
                {
                    callback(state);
                }
            }
        }
    }

    /// <summary>
    /// A plain HTTP server on 127.0.0.1 that answers each path with the status and body set for it, and 404 otherwise.
    /// </summary>
    internal sealed class LocalServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, (HttpStatusCode Status, string Body)> _routes = new Dictionary<string, (HttpStatusCode, string)>();

        public LocalServer()
        {
            // BaseAddress ends with a slash, as an HttpListener prefix requires.
            Port = TestEnvironment.ClosedPort();
            _listener.Prefixes.Add(BaseAddress);
            _listener.Start();
            // The serve loop runs on the thread pool without being awaited and stops when Dispose
            // closes the listener.
            Task.Run(Serve);
        }

        public int Port { get; }

        public string BaseAddress => $"http://127.0.0.1:{Port}/";

        /// <summary>
        /// Calling Answer again for the same path replaces its answer. The lock is needed because
        /// Serve reads the routes from another thread.
        /// </summary>
        public LocalServer Answer(string path, HttpStatusCode status, string body)
        {
            lock (_routes)
            {
                _routes[path] = (status, body);
            }

            return this;
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    // GetContextAsync throws once the listener is closed, and the return then ends
                    // the loop.
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }

                (HttpStatusCode Status, string Body) answer;
                lock (_routes)
                {
                    // Only the absolute path is matched, and it is compared case-sensitively, so a
                    // query string does not affect which route answers.
                    if (!_routes.TryGetValue(context.Request.Url.AbsolutePath, out answer))
                    {
                        answer = (HttpStatusCode.NotFound, string.Empty);
                    }
                }

                var bytes = Encoding.UTF8.GetBytes(answer.Body);
                context.Response.StatusCode = (int)answer.Status;
                context.Response.ContentLength64 = bytes.Length;
                await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }

    /// <summary>
    /// Only the two Error overloads record anything; every other level is discarded. The format
    /// overload stores the formatted text.
    /// </summary>
    internal sealed class ListLogger : ILogger
    {
        public ConcurrentQueue<string> Errors { get; } = new ConcurrentQueue<string>();

        public void Debug(string format, params object[] args) { }
        public void Debug(string message) { }
        public void Error(string format, params object[] args) => Errors.Enqueue(string.Format(format, args));
        public void Error(string message) => Errors.Enqueue(message);
        public void None(string format, params object[] args) { }
        public void None(string message) { }
        public void Information(string format, params object[] args) { }
        public void Information(string message) { }
        public void Verbose(string format, params object[] args) { }
        public void Verbose(string message) { }
    }
}
