using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.Security.CCAuth.Net
{
    /// <summary>
    /// HTTP request handler for Obrotro Cloud requests, backed by <see cref="HttpClient"/>.
    /// </summary>
    public class HttpRequestHandler : IRequestHandler
    {
        /// <summary>
        /// Default request timeout used if not specified in <see cref="RequestMessage.Options"/>.
        /// This value is 100 seconds.
        /// </summary>
        public static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(100);
        
        /// <summary>
        /// Default DNS refresh timeout used if not specified in <see cref="RequestMessage.Options"/>.
        /// This value is 2 minutes.
        /// </summary>
        public static readonly TimeSpan DefaultDnsRefreshTimeout = TimeSpan.FromMinutes(2);
        
        /// <summary>
        /// Default connection lease timeout used if not specified in <see cref="RequestMessage.Options"/>.
        /// This value is 5 minutes.
        /// </summary>
        public static readonly TimeSpan DefaultConnectionLeaseTimeout = TimeSpan.FromMinutes(5);

        private readonly HttpClient _client;
        private bool _disposed;

        /// <summary>
        /// This sets the process-wide protocol to TLS 1.2 once, when the type is first used, and
        /// affects every other connection in the process.
        /// </summary>
        static HttpRequestHandler()
        {
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HttpRequestHandler"/> class.
        /// </summary>
        /// <param name="handler"><see cref="HttpMessageHandler"/> that will be used for outbound requests.</param>
        /// <param name="disposeHandler">true if the inner handler should be disposed of by Dispose; false if you intend to reuse the inner handler.</param>
        public HttpRequestHandler(HttpMessageHandler handler = null, bool disposeHandler = true)
        {
            // Without a handler, HttpClient creates and owns its own, and disposeHandler is
            // ignored.
            _client = handler != null ? new HttpClient(handler, disposeHandler) : new HttpClient();
        }

        /// <inheritdoc />
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Default dispose implementation for sub-classes.
        /// </summary>
        /// <param name="disposing">true if called explicitly; otherwise false.</param>
        ///
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }
            
            if (disposing)
            {
                _client.Dispose();
            }

            _disposed = true;
        }

        private void ThrowIfDisposed()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
        }

        /// <inheritdoc />
        public async Task<ResponseMessage> SendAsync(RequestMessage request, System.Threading.CancellationToken cancellationToken)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }
            
            ThrowIfDisposed();
       
            using (var httpRequest = new HttpRequestMessage(request.Method.ToHttpMethod(), request.Uri))
            {
                string requestContentType = null;

                // DnsRefreshTimeout is process-wide, so each request overwrites the value set by
                // the previous one. Two minutes becomes 120000 ms.
                System.Net.ServicePointManager.DnsRefreshTimeout =
                    (int)(request.Options?.DnsRefreshTimeout ?? DefaultDnsRefreshTimeout).TotalMilliseconds;

                // The lease timeout is set on the shared service point for this URI, so it applies
                // to all requests to that host. Five minutes becomes 300000 ms.
                System.Net.ServicePointManager.FindServicePoint(httpRequest.RequestUri).ConnectionLeaseTimeout =
                    (int)(request.Options?.ConnectionLeaseTimeout ?? DefaultConnectionLeaseTimeout).TotalMilliseconds;

                // Null headers are treated as empty. Headers are added unvalidated so that values
                // HttpClient would reject still pass through.
                foreach (var header in request.Headers ?? Enumerable.Empty<KeyValuePair<string, string>>())
                {
                    httpRequest.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    // The match is case-sensitive, so "content-type" is not picked up for the
                    // content. If the header repeats, the last value wins.
                    if (header.Key == "Content-Type")
                    {
                        requestContentType = header.Value;
                    }
                }

                if (request.Content != null)
                {
                    var httpContent = new StreamContent(request.Content);

                    // MediaTypeHeaderValue.Parse throws a FormatException on a malformed value.
                    if (!string.IsNullOrEmpty(requestContentType))
                    {
                        httpContent.Headers.ContentType = MediaTypeHeaderValue.Parse(requestContentType);
                    }
                    
                    httpRequest.Content = httpContent;
                    
                }

                // timeout provided in option
                using (var requestCts = System.Threading.CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
                using (var timeoutCts = new System.Threading.CancellationTokenSource())
                {
                    // The timeout races the send instead of using HttpClient.Timeout, because the
                    // client is shared across requests with different timeouts.
                    var timeout = request.Options?.Timeout ?? DefaultTimeout;
                    var timeoutTask = Task.Delay(timeout, timeoutCts.Token);

                    var requestTask = _client.SendAsync(httpRequest, requestCts.Token);

                    if (await Task.WhenAny(requestTask, timeoutTask).ConfigureAwait(false) == timeoutTask)
                    {
                        // canceling request thread, so we can return
                        TryCancelTask(requestCts);
                        // Status 0 signals a timeout with no content. The caller's own
                        // cancellation surfaces as an exception from requestTask instead.
                        return new ResponseMessage {StatusCode = 0};
                    }

                    // cancel the delay
                    TryCancelTask(timeoutCts);

                    // for request task, we can just dispose
                    using (var httpResponse = await requestTask.ConfigureAwait(false))
                    {
                        // any unsuccessful status code is null stream
                        var content = httpResponse.IsSuccessStatusCode && httpResponse.Content != null
                            ? await httpResponse.Content.ReadAsByteArrayAsync().ConfigureAwait(false)
                            : null;

                        // Content is read only on a 2xx status. Buffering it into a MemoryStream
                        // lets the caller keep it after the HTTP response is disposed.
                        return new ResponseMessage
                        {
                            StatusCode = (int)httpResponse.StatusCode,
                            Content = content != null ? new MemoryStream(content) : null
                        };
                    }
                }
            }
        }

        /// <summary>
        /// Cancels the task specified in <see cref="System.Threading.CancellationTokenSource"/> and swallow any exceptions.
        /// When we cancel the task, some systems (like Dotnet Core) may throw an exception instead of
        /// gracefully ending.
        /// </summary>
        /// <param name="cts"><see cref="System.Threading.CancellationTokenSource"/> whose task is to be cancelled</param>
        private static void TryCancelTask(System.Threading.CancellationTokenSource cts)
        {
            try
            {
                // Passing true makes callbacks raise any exceptions at once, so they are swallowed
                // here rather than escaping SendAsync.
                cts.Cancel(true);
            } catch
            {
                // dealing with async tasks that cannot be cancelled
            }
        }
    }
}
