/*
 * Sends one HTTP request to a client for each service URI and gathers the responses. Each verb
 * method builds a send delegate. RawSendManyAsync wraps that delegate, per client, in
 * RawSendAsync, which turns unaccepted status codes into HttpResponseException, and then in a
 * timeout-plus-retry policy. The per-client tasks run with at most MaxParallelism at a time. Under
 * the AtLeastOne policy any successful responses are returned at once; otherwise the results are
 * checked for failures, which surface as HttpResponseException. The typed methods then read the
 * returned response bodies into TResponse, and the client list, built once on first use, is shared
 * by every call and by Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.ServiceRuntime.ApiClient;
using Obrotro.CloudServices.ServiceRuntime.MultiRequest.ServiceClientFactory;
using Obrotro.CloudServices.ServiceRuntime.ParallelExtensions;
using Polly;
using Polly.Retry;
using Polly.Timeout;
using Polly.Wrap;

namespace Obrotro.CloudServices.ServiceRuntime.MultiRequest
{
    public sealed class MultiRequestClient : IMultiRequestClient
    {
        public MultiRequestClient(IEnumerable<string> serviceUris,
            RequestSettings requestSettings,
            HttpMessageHandler httpMessageHandler = null,
            bool disposeHandler = true)
            : this(new Obrotro.CloudServices.ServiceRuntime.MultiRequest.ServiceClientFactory.ServiceClientFactory(), serviceUris, requestSettings, httpMessageHandler, disposeHandler)
        { }

        internal MultiRequestClient(IServiceClientFactory serviceClientFactory,
            IEnumerable<string> serviceUris,
            RequestSettings requestSettings,
            HttpMessageHandler httpMessageHandler = null,
            bool disposeHandler = true)
        {
            if (serviceClientFactory == null) throw new ArgumentNullException(nameof(serviceClientFactory));
            // Only these two arguments are checked; requestSettings and the handler are passed on
            // to the factory unchanged.
            if (serviceUris == null) throw new ArgumentNullException(nameof(serviceUris));

            // The clients are made on first use, not here; the list is built once, so every
            // enumeration of ServiceClients returns the same clients.
            _serviceClients = new Lazy<IEnumerable<IServiceClient>>(() => serviceUris.Select(serviceUri => serviceClientFactory.CreateClient(serviceUri, requestSettings, httpMessageHandler, disposeHandler)).ToList());
        }

        public void Dispose()
        {
            // A repeated call returns here, so the clients are disposed only by the first call.
            if (_disposed)
                return;
            
            // If no request has run yet, this loop creates the clients only to dispose them;
            // otherwise it disposes the instances used by earlier requests.
            foreach (var serviceClient in ServiceClients)
            {
                serviceClient?.Dispose();
            }

            _disposed = true;
        }
        
        public Task<IEnumerable<TResponse>> GetAsync<TResponse>(MultiRequestOptions options, CancellationToken cancellationToken, string path, params KeyValuePair<string, string>[] parameters)
        {
            return SendManyAsync<TResponse>(options, cancellationToken, serviceClient => serviceClient.RawGetAsync(cancellationToken, path, parameters));
        }
        
        public Task<IEnumerable<TResponse>> PostJsonAsync<TRequest, TResponse>(MultiRequestOptions options, CancellationToken cancellationToken, string path, TRequest request, params KeyValuePair<string, string>[] parameters)
        {
            return SendManyAsync<TResponse>(options, cancellationToken, serviceClient => serviceClient.RawPostJsonAsync(cancellationToken, path, request, parameters));
        }

        public Task<IEnumerable<TResponse>> PutJsonAsync<TRequest, TResponse>(MultiRequestOptions options, CancellationToken cancellationToken, string path, TRequest request, params KeyValuePair<string, string>[] parameters)
        {
            return SendManyAsync<TResponse>(options, cancellationToken, serviceClient => serviceClient.RawPutJsonAsync(cancellationToken, path, request, parameters));
        }

        public Task<IEnumerable<TResponse>> DeleteAsync<TResponse>(MultiRequestOptions options, CancellationToken cancellationToken, string path, params KeyValuePair<string, string>[] parameters)
        {
            return SendManyAsync<TResponse>(options, cancellationToken, serviceClient => serviceClient.RawDeleteAsync(cancellationToken, path, parameters));
        }

        public async Task<IEnumerable<TResponse>> SendManyAsync<TResponse>(MultiRequestOptions options, CancellationToken cancellationToken, Func<IServiceClient, Task<HttpResponseMessage>> sendFunction)
        {
            var responses = await RawSendManyAsync(options, sendFunction).ConfigureAwait(false);
            // Bodies are read only after every request has finished and the success policy has
            // been applied.
            return await ReadContentsAsync<TResponse>(options, responses, cancellationToken).ConfigureAwait(false);
        }

        public Task<IEnumerable<HttpResponseMessage>> RawGetAsync(MultiRequestOptions options, CancellationToken cancellationToken, string path, params KeyValuePair<string, string>[] parameters)
        {
            return RawSendManyAsync(options, serviceClient => serviceClient.RawGetAsync(cancellationToken, path, parameters));
        }
        
        public Task<IEnumerable<HttpResponseMessage>> RawPostJsonAsync<TRequest>(MultiRequestOptions options, CancellationToken cancellationToken, string path, TRequest request, params KeyValuePair<string, string>[] parameters)
        {
            return RawSendManyAsync(options, serviceClient => serviceClient.RawPostJsonAsync(cancellationToken, path, request, parameters));
        }
        
        public Task<IEnumerable<HttpResponseMessage>> RawPutJsonAsync<TRequest>(MultiRequestOptions options, CancellationToken cancellationToken, string path, TRequest request, params KeyValuePair<string, string>[] parameters)
        {
            return RawSendManyAsync(options, serviceClient => serviceClient.RawPutJsonAsync(cancellationToken, path, request, parameters));
        }
        
        public Task<IEnumerable<HttpResponseMessage>> RawDeleteAsync(MultiRequestOptions options, CancellationToken cancellationToken, string path, params KeyValuePair<string, string>[] parameters)
        {
            return RawSendManyAsync(options, serviceClient => serviceClient.RawDeleteAsync(cancellationToken, path, parameters));
        }
        
        public Task<IEnumerable<HttpResponseMessage>> RawSendManyAsync(MultiRequestOptions options, Func<IServiceClient, Task<HttpResponseMessage>> sendFunction)
        {
            // The nesting order matters: RawSendAsync is innermost, so the HttpResponseException
            // it raises for a 503 is seen by the retry policy, while the outer layers retry or
            // time out the whole attempt sequence for each client.
            return RawSendManyAsync(options,
                () => ServiceClients.Select(serviceClient =>
                    ExecutePoliciesAsync(options,
                        () => RawSendAsync(options,
                            () => sendFunction(serviceClient)
                        )
                    )
                )
            );
        }
        
        private async Task<TResponse> ReadContentAsync<TResponse>(HttpResponseMessage response, CancellationToken cancellationToken)
        {
            // Strings are read as raw text, and any other type goes through ReadAsAsync. The cast
            // through object is needed because TResponse is not known to be string at compile
            // time.
            if (typeof(TResponse) == typeof(string))
                return (TResponse)(object)await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            return await response.Content.ReadAsAsync<TResponse>(cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Shared by all instances to add jitter to retry waits.
        /// </summary>
        private readonly static Random Random = new Random();

        private volatile bool _disposed;

        private readonly Lazy<IEnumerable<IServiceClient>> _serviceClients;
        private IEnumerable<IServiceClient> ServiceClients => _serviceClients.Value;

        /// <summary>
        /// Exponential backoff with jitter, counted from retry 1: retry 1 waits 500 to 749 ms,
        /// retry 2 waits 1000 to 1249 ms and retry 3 waits 2000 to 2249 ms, since Random.Next
        /// excludes its upper bound 250.
        /// </summary>
        private static TimeSpan RetryDuration(int retryCount) => TimeSpan.FromMilliseconds(Math.Pow(2, retryCount) * 250) + TimeSpan.FromMilliseconds(Random.Next(0, 250));

        private async Task<IEnumerable<TResponse>> ReadContentsAsync<TResponse>(MultiRequestOptions options, IEnumerable<HttpResponseMessage> responses, CancellationToken cancellationToken)
        {
            var contentReads = await responses.SelectAsync(options.MaxParallelism, response => ReadContentAsync<TResponse>(response, cancellationToken)).ConfigureAwait(false);
            var results = contentReads?.ToList();
            results.ThrowIfFailed();
            // Null bodies are dropped, so the returned count can be smaller than the number of
            // responses.
            return results.Results(result => result != null);
        }

        private static async Task<HttpResponseMessage> RawSendAsync(MultiRequestOptions options, Func<Task<HttpResponseMessage>> requestTask)
        {
            var response = await requestTask().ConfigureAwait(false);
            // A status listed in IgnoreStatusCodes is returned as a response instead of an
            // exception, for example a 404 when NotFound is listed; such a non-2xx response is
            // still left out by the IsSuccessStatusCode filter in RawSendManyAsync.
            if (response.IsSuccessStatusCode || options.IgnoreStatusCodes.Contains(response.StatusCode))
                return response;

            throw new HttpResponseException(response);
        }

        private static async Task<IEnumerable<HttpResponseMessage>> RawSendManyAsync(MultiRequestOptions options, Func<IEnumerable<Task<HttpResponseMessage>>> requestTasks)
        {
            var responseResults = await requestTasks().SelectAsync(options.MaxParallelism, requestTask => requestTask).ConfigureAwait(false);
            var responses = responseResults?.ToList();
            IList<HttpResponseMessage> successfulResponses = responses?.Results(response => response?.IsSuccessStatusCode ?? false);

            // With AtLeastOne, three targets where one returns 200 and two fail give a one-item
            // list, and the failures are not raised. Under any other policy, or when nothing
            // succeeded, ThrowIfFailed runs on all results first.
            if (successfulResponses.Any() && options.SuccessPolicy == MultiRequestSuccessPolicy.AtLeastOne) return successfulResponses;

            ThrowHttpResponseException(() => responses.ThrowIfFailed());
            return successfulResponses;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private static void ThrowHttpResponseException(Action action)
        {
            try
            {
                action();
            }
            catch (HttpResponseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // The inner exception's message is preferred as the body text, and the exception
                // type name becomes the reason phrase of the synthetic 503 response.
                var detail = ex.InnerException?.Message ?? ex.Message;
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.ServiceUnavailable) { ReasonPhrase = ex.GetType().Name, Content = new StringContent(detail) });
            }
        }

        private static Task<HttpResponseMessage> ExecutePoliciesAsync(MultiRequestOptions options, Func<Task<HttpResponseMessage>> function)
        {
            // Timeout is the outer layer, so Timeout bounds all attempts and waits together, not
            // each attempt: with the defaults the three waits alone take at least 3.5 s of the 5
            // s. The pessimistic strategy stops waiting for a running attempt without needing it
            // to observe cancellation. The policies get CancellationToken.None, so the caller's
            // token does not stop the retries.
            return TimeoutPolicy(options).WrapAsync(RetryPolicy(options)).ExecuteAsync(_ => function(), CancellationToken.None, false);
        }

        private static AsyncRetryPolicy<HttpResponseMessage> RetryPolicy(MultiRequestOptions options)
        {
            // Retries on HttpRequestException and on a 503, whether RawSendAsync raises it or it
            // is returned because ServiceUnavailable is in IgnoreStatusCodes. A MaxRetryCount of 3
            // allows up to four attempts, and 0 allows a single attempt.
            return Policy.Handle<HttpRequestException>().Or<HttpResponseException>(exception => exception.Response.StatusCode == HttpStatusCode.ServiceUnavailable)
                    .OrResult<HttpResponseMessage>(response => response.StatusCode == HttpStatusCode.ServiceUnavailable)
                    .WaitAndRetryAsync(options.MaxRetryCount, RetryDuration);
        }

        private static AsyncTimeoutPolicy<HttpResponseMessage> TimeoutPolicy(MultiRequestOptions options)
        {
            return Policy.TimeoutAsync<HttpResponseMessage>(options.Timeout, TimeoutStrategy.Pessimistic);
        }
    }
}
