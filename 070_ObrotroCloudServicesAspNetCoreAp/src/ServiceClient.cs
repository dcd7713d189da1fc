namespace Obrotro.CloudServices.AspNetCore.ApiClient
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Net.Http.Json;
    using System.Text.Json;
    using System.Threading;
    using System.Threading.Tasks;
    using Microsoft.Extensions.Primitives;
    using Polly;
    using Polly.Contrib.WaitAndRetry;
    using Polly.Extensions.Http;
    using Polly.Timeout;
    using Obrotro.CloudServices.ServiceRuntime.ApiClient.Security;

    /// <summary>
    /// <para>
    /// A base class to facilitate the interactions with REST services, a default HttpClient
    /// may be passed in, and a default retry policy may be provided during the construction.
    /// These default values could be overridden in the constructor of derived class by
    /// calling the fluent interfaces provided in ServiceClient.
    /// </para>
    /// <para>
    /// Please note, it will never take the ownership of the HttpClient in the constructor. Each time
    /// the caller calls the ReturnXXXX() series methods, a new HttpRequestMessage with different
    /// properties passed along from ServiceClient is forwarded through the same default HttpClient.
    /// </para>
    /// <para>
    /// The concurrent requests is therefore supported in the documented threading model of
    /// HttpClient. Does not need to use thread lock to protect the client now.
    /// </para>
    /// </summary>
    public abstract partial class ServiceClient<TClient> : IServiceClientBuilder<TClient>
        where TClient : ServiceClient<TClient>, IDisposable
    {
        #region Fields for Dependency Injection
        /// <summary>
        /// One handler is shared by every client created from a URI string, so connections are
        /// pooled across instances. Redirects and cookies are disabled so that each response
        /// reaches the caller unchanged.
        /// </summary>
        private static readonly HttpMessageHandler _handler = CreateHandler();
        private static readonly IAsyncPolicy<HttpResponseMessage> _defaultPolicy = CreatePolicy(2, 30);
        private readonly Dictionary<string, StringValues> _headers = new Dictionary<string, StringValues>();
        private readonly HttpClient _client;
        private readonly Uri _baseUri;
        #endregion

        #region Fields for signing
        private Obrotro.CloudServices.ServiceRuntime.ApiClient.Security.CwsServiceKeyHandler _serviceKeyHandler = null;
        private string _signingKey = null;
        private string _signingAlgorithm = null;
        private string _instanceId = null;
        private string _bearerToken = null;
        private string _serviceKey = null;
        #endregion

        #region Fields for Polly
        private IAsyncPolicy<HttpResponseMessage> _policy;
        #endregion

        #region Fields for IDisposable
        private bool _disposed = false;
        #endregion

        #region Fields for IProofOfIdentityClient
        private IProofOfIdentityClient _proofOfIdentityClient;
        #endregion

        #region Fields
        protected string _serviceName;
        #endregion

        /// <summary>
        /// NOTE: http request headers (plural) is NOT supported here.
        /// </summary>
        public IReadOnlyDictionary<string, StringValues> Headers { get => _headers; }

        protected ServiceClient(string uri)
        {
            if (uri is null)
            {
                throw new ArgumentNullException(nameof(uri));
            }

            // The trailing slash is trimmed here so that relative request paths can be joined
            // later in SelectClientAndUri.
            _baseUri = new Uri(uri.TrimEnd('/'));
        }

        protected ServiceClient(HttpClient client)
        {
            _client = client ?? throw new ArgumentNullException(nameof(client));
        }

        private static HttpMessageHandler CreateHandler()
        {
            return new HttpClientHandler
            {
                AllowAutoRedirect = false,
                UseCookies = false
            };
        }

        /// <summary>
        /// The delays use decorrelated jitter with a median first retry of 1 second. The timeout
        /// wraps the retries, so timeoutSeconds bounds all attempts and waits together, not each
        /// attempt.
        /// </summary>
        public static IAsyncPolicy<HttpResponseMessage> CreatePolicy(int retryCount, int timeoutSeconds)
        {
            // BackOff with Decorrelated Jitter, since we run potentially multiple containers trying to contact the same service simultaneously
            var delay = Backoff.DecorrelatedJitterBackoffV2(medianFirstRetryDelay: TimeSpan.FromSeconds(1), retryCount: retryCount);

            // This policy will timeout after TimeSpan specified.
            AsyncTimeoutPolicy<HttpResponseMessage> timeout = Policy.TimeoutAsync<HttpResponseMessage>(timeoutSeconds);

            // This policy will only react on Polly's TransientHttpError
            var retry = HttpPolicyExtensions
                .HandleTransientHttpError()
                .WaitAndRetryAsync(delay);

            // Compose the policies, so we can use a single call
            // NOTE: order matters, timeout policy is defined first, and constructed second,
            // so Polly.AsyncPolicyWrap<TResult> will execute the timeout policy outside the
            // retry policy, and therefore create a timeout with overall execution time of
            // <paramref name="timeoutSeconds"/>.
            return Policy.WrapAsync(timeout, retry);
        }

        public IServiceClientBuilder<TClient> WithServiceSigning(string serviceName, string key,
            string algorithm = null)
        {
            if (string.IsNullOrEmpty(serviceName))
            {
                throw new ArgumentException($"'{nameof(serviceName)}' cannot be null or empty.",
                    nameof(serviceName));
            }
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentException($"'{nameof(key)}' cannot be null or empty.", nameof(key));
            }

            _serviceName = serviceName;
            _signingKey = key;
            _signingAlgorithm = algorithm;

            // The first handler obtained is kept. A later call with a different key updates
            // _signingKey but still signs with the handler from the first call.
            _serviceKeyHandler = _serviceKeyHandler ?? KeyHandler.GetOrAdd(_signingKey);
            
            return this;
        }

        public IServiceClientBuilder<TClient> WithInstanceId(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentException($"'{nameof(id)}' cannot be null or empty.", nameof(id));
            }

            _instanceId = id;

            return this;
        }

        public IServiceClientBuilder<TClient> WithHeader(string name, StringValues value)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException($"{typeof(TClient).Name}: The name of header cannot be null or empty.", nameof(name));
            }
            // Null or empty StringValues is rejected, so every stored common header has at least
            // one value.
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentException($"{typeof(TClient).Name}: The value of header '{name}' cannot be null or empty.", nameof(value));
            }

            // Setting a name again replaces the earlier value, and the name match is
            // case-sensitive.
            _headers[name] = value;

            return this;
        }

        public IServiceClientBuilder<TClient> WithBearerToken(string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                throw new ArgumentException($"'{nameof(token)}' cannot be null or empty.", nameof(token));
            }

            _bearerToken = token;

            return this;
        }

        public IServiceClientBuilder<TClient> WithServiceKey(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentException($"'{nameof(key)}' cannot be null or empty.", nameof(key));
            }

            _serviceKey = key;

            return this;
        }

        public IServiceClientBuilder<TClient> WithPolicy(IAsyncPolicy<HttpResponseMessage> policy)
        {
            if (policy is null)
            {
                throw new ArgumentNullException(nameof(policy));
            }

            _policy = policy;

            return this;
        }

        public IServiceClientBuilder<TClient> WithProof(IProofOfIdentityClient client)
        {
            _proofOfIdentityClient = client ?? throw new ArgumentNullException(nameof(client));

            return this;
        }

        #region Build Methods
        /// <summary>
        /// Build the instance of ServiceClient without any strict type validation, the caller shall
        /// perform their own validation between the desired type of ServiceClient (TClient, which is
        /// the actual type of the current object), and the object created by this method.
        /// </summary>
        /// <returns>
        /// The built instance of ServiceClient (which is the same instance of this object).
        /// Use the instance will releated series methods defined by the ServiceClient base class.
        /// </returns>
        public TClient Build()
        {
            // The cast is valid because TClient is constrained to derive from this class. It
            // throws only if a subclass passes a different TClient.
            return (TClient)this;
        }
        #endregion

        #region Data Plane Method
        /// <summary>
        /// Send an IServiceRequest and get the HttpResponseMessage as the response. The caller
        /// is responsible to dispose the returned HttpResponseMessage.
        /// </summary>
        /// <param name="request">IServiceRequest</param>
        /// <param name="token">CancellationToken</param>
        /// <returns>
        /// The System.Net.HttpResponseMessage instance as the response for the request. The caller
        /// is responsible to dispose it.
        /// </returns>
        public Task<HttpResponseMessage> ReturnRaw(IServiceRequest request, CancellationToken token = default)
        {
            return ReturnCore(request, token);
        }

        /// <summary>
        /// Send an IServiceRequest and discard the content if a response is received, assuming the user
        /// just cares about the status code of the HTTP response. An exception will be thrown if the
        /// response given to the caller has non-successful (2xx) status code.
        /// </summary>
        /// <param name="request">IServiceRequest</param>
        /// <param name="token">CancellationToken</param>
        public virtual async Task ReturnDiscard(IServiceRequest request, CancellationToken token = default)
        {
            try
            {
                // Disposing the response here is safe because only the status code and the
                // already-read body are used.
                using var response = await ReturnCore(request, token).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    return;
                }

                // Any non-2xx status ends up here, after retries are exhausted for transient
                // failures.
                throw await CreateHttpRequestException(response).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                Trace.WriteLine(exception.Message);

                throw;
            }
        }

        /// <summary>
        /// Send an IServiceRequest and expect a response is in primitive types. Does not currently support
        /// DateTimeOffset.
        /// </summary>
        /// <param name="request">IServiceRequest</param>
        /// <param name="returnStyle">How the invalid HTTP response (out of success status code (2xx)) is given
        /// to the caller.
        /// <list type="bullet|number|table">
        /// <listheader>
        /// <term>Value</term>
        /// <description>How invalid HTTP response is processed</description>
        /// </listheader>
        /// <item>
        /// <term>ExceptionWhenNotSuccessful</term>
        /// <description>raise an exception with detail information</description>
        /// </item>
        /// <item>
        /// <term>DefaultWhenNotFound</term>
        /// <description>return default value of the specified type if HTTP status code is HttpStatusCode.NotFound</description>
        /// </item>
        /// <item>
        /// <term>DefaultWhenNotSuccessful</term>
        /// <description>return default value of the specified type if HTTP status code is not success</description>
        /// </item>
        /// </list>
        /// </param>
        /// <param name="token">CancellationToken</param>
        public virtual async Task<TResponse> ReturnAs<TResponse>(
            IServiceRequest request,
            ReturnStyle returnStyle = ReturnStyle.ExceptionWhenNotSuccessful, CancellationToken token = default)
                where TResponse : IConvertible
        {
            try
            {
                using var response = await ReturnCore(request, token).ConfigureAwait(false);

                if (returnStyle == ReturnStyle.StatusCodeAsBool)
                {
                    return (TResponse)Convert.ChangeType(response.IsSuccessStatusCode, typeof(TResponse));
                }

                if (response.IsSuccessStatusCode)
                {
                    // A 204 response has no body, so it returns default instead of converting an
                    // empty string. Any other success converts the body text with
                    // Convert.ChangeType, which can throw on text in an unexpected format.
                    return response.StatusCode == HttpStatusCode.NoContent
                        ? default
                        : (TResponse)Convert.ChangeType(
                            await response.Content.ReadAsStringAsync().ConfigureAwait(false),
                            typeof(TResponse));
                }

                // DefaultWhenNotSuccessful is checked first, because it also covers 404.
                if (returnStyle == ReturnStyle.DefaultWhenNotSuccessful)
                {
                    return default;
                }
                if (returnStyle == ReturnStyle.DefaultWhenNotFound && response.StatusCode == HttpStatusCode.NotFound)
                {
                    return default;
                }

                throw await CreateHttpRequestException(response).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                Trace.WriteLine(exception.Message);

                throw;
            }
        }

        /// <summary>
        /// Send an IServiceRequest and expect a response is a JSON payload.
        /// </summary>
        /// <param name="request">IServiceRequest</param>
        /// <param name="returnStyle">How the invalid HTTP response (out of success status code (2xx)) is given
        /// to the caller.
        /// <list type="bullet|number|table">
        /// <listheader>
        /// <term>Value</term>
        /// <description>How invalid HTTP response is processed</description>
        /// </listheader>
        /// <item>
        /// <term>ExceptionWhenNotSuccessful</term>
        /// <description>raise an exception with detail information</description>
        /// </item>
        /// <item>
        /// <term>DefaultWhenNotFound</term>
        /// <description>return default value of the TResponse if HTTP status code is HttpStatusCode.NotFound</description>
        /// </item>
        /// <item>
        /// <term>DefaultWhenNotSuccessful</term>
        /// <description>return default value of the TResponse if HTTP status code is not success</description>
        /// </item>
        /// </list>
        /// </param>
        /// <param name="token">CancellationToken</param>
        public virtual async Task<TResponse> ReturnJson<TResponse>(
            IServiceRequest request,
            ReturnStyle returnStyle = ReturnStyle.ExceptionWhenNotSuccessful, CancellationToken token = default)
                where TResponse : class
        {
            try
            {
                using var response = await ReturnCore(request, token).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    // A 204 response maps to null because there is no JSON body to read.
                    var value = response.StatusCode == HttpStatusCode.NoContent
                        ? null
                        : await response.Content
                            .ReadFromJsonAsync<TResponse>(ServiceRequest.JsonOptions, token)
                            .ConfigureAwait(false);
                    return value ?? (returnStyle == ReturnStyle.ValueNewIfNull ? Activator.CreateInstance<TResponse>() : null);
                }
                if (returnStyle == ReturnStyle.ValueNewIfNull && response.StatusCode == HttpStatusCode.NotFound)
                {
                    return Activator.CreateInstance<TResponse>();
                }
                // DefaultWhenNotSuccessful is checked first, because it also covers 404.
                if (returnStyle == ReturnStyle.DefaultWhenNotSuccessful)
                {
                    return null;
                }
                if (returnStyle == ReturnStyle.DefaultWhenNotFound && response.StatusCode == HttpStatusCode.NotFound)
                {
                    return null;
                }

                throw await CreateHttpRequestException(response).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                Trace.WriteLine(exception.Message);

                throw;
            }
        }
        #endregion

        #region Core Implementation Methods
        /// <summary>
        /// Reading the body is best effort. If it fails, the exception still carries the status
        /// code, with empty details, so the original HTTP failure is not masked by a secondary read
        /// error.
        /// </summary>
        private async Task<HttpRequestException> CreateHttpRequestException(HttpResponseMessage response)
        {
            var content = string.Empty;
            try
            {
                if (response.Content != null)
                {
                    content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                }
            }
            catch (Exception contentException)
            {
                Trace.WriteLine(contentException.Message);
                content = string.Empty;
            }

            var result = new HttpRequestException(response.ReasonPhrase);
            result.SetStatusCode(response.StatusCode);
            result.SetDetails(content);
            return result;
        }

        protected static void ThrowIfNull<T>(T value, string paramName) where T : class
        {
            if (value is null)
            {
                throw new ArgumentNullException(paramName);
            }
        }

        protected static void ThrowIfEmpty(string value, string paramName)
        {
            // A null value throws NullReferenceException here, so call ThrowIfNullOrEmpty when
            // null is possible.
            if (value.Length == 0)
            {
                throw new ArgumentException(paramName);
            }
        }

        protected static void ThrowIfInvalid(bool condition, string paramName, string message)
        {
            // The exception is thrown when the condition is true, so the condition describes the
            // invalid state.
            if (condition)
            {
                throw new ArgumentException(message, paramName);
            }
        }

        protected static void ThrowIfNullOrEmpty(string value, string paramName)
        {
            ThrowIfNull(value, paramName);
            ThrowIfEmpty(value, paramName);
        }

        private async Task<HttpResponseMessage> ReturnCore(IServiceRequest sr, CancellationToken userToken)
        {
            // Do a shallow copy of the pointer of HttpClient, user may create multiple ServiceClient
            // using the same base address (either as a string, or as a HttpClient), in mulitple
            // threads, and allow each thread do the simultaneous access to the API backed by the
            // same HttpClient object.
            var (client, isCreatedClient, uri) = SelectClientAndUri(sr);

            try
            {
                // The precedence of retry policy is selected below:
                // sr.Policy > this._policy > ServiceClient._defaultPolicy
                var policy = sr.Policy ?? _policy ?? _defaultPolicy;

                return await policy
                    .ExecuteAsync(async (combinedToken) =>
                    {
                        // The request is rebuilt on every attempt because an HttpRequestMessage
                        // can only be sent once. Each retry also gets a fresh transaction id and
                        // freshly computed authorization and proof headers.
                        using var request = BuildRequest(sr, uri);
                        return await client.SendAsync(request, combinedToken).ConfigureAwait(false);
                    }, userToken)
                    .ConfigureAwait(false);
            }
            catch (TimeoutRejectedException e)
            {
                // A timeout from the outer policy is rethrown as its inner exception, which is the
                // cancellation that the timeout triggered. Callers therefore see an
                // OperationCanceledException rather than a Polly-specific type.
                throw e.InnerException;
            }
            finally
            {
                // user may create ServiceClient instance without specifing the base address
                // of the backend API service, but always include the full URI pointing to
                // a attribute-based route, so we need to support both scenarios in our
                // SDK.

                if (isCreatedClient)
                {
                    client.Dispose();
                }
            }
        }

        private (HttpClient, bool, Uri) SelectClientAndUri(IServiceRequest sr)
        {
            var (client, shallDispose) = GetClient();
            // The trailing slash is trimmed so that the string joins below never produce a double
            // slash.
            var baseAddress = client.BaseAddress?.ToString().TrimEnd('/');

            // An absolute request URI is used as is, whether or not a base address exists. A
            // relative URI without a base address is rejected, and so is a null URI.
            var uri = (baseAddress is null, sr.Uri) switch
            {
                (_, null) => throw new ArgumentException("ServiceRequest is not an absolute URI."),

                (_, { IsAbsoluteUri: true }) => sr.Uri,

                (true, _) => throw new ArgumentException("ServiceRequest is not an absolute URI."),

                _ => sr.Uri.OriginalString.FirstOrDefault() switch
                {
                    '/' => new Uri(client.BaseAddress, sr.Uri), // Starts with "/", combine with the base address
                    '?' => new Uri($"{baseAddress}{sr.Uri}"), // Starts with "?", no need to slash
                    _ => new Uri($"{baseAddress}/{sr.Uri}") // Otherwise append a slash for combining URI
                }
            };

            return (client, shallDispose, uri);
        }

        private HttpRequestMessage BuildRequest(IServiceRequest sr, Uri uri)
        {
            // The request must be the concrete ServiceRequest type in order to create its content.
            // Any other IServiceRequest implementation throws InvalidCastException.
            var content = ((ServiceRequest)sr).CreateContent();

            // Build the core HTTP request
            HttpRequestMessage httpRq = new HttpRequestMessage(sr.Method, uri)
            {
                Content = content
            };

            // Apply additional headers defined by ServiceRequest (derived class),
            // and ensure those have no conflicts with Common headers, as pre-defined
            // in the headers dictionary in ServiceClient.
            foreach (var pair in sr.Headers)
            {
                // Add validates each header, so a request header that is invalid or that belongs
                // on the content throws before sending.
                httpRq.Headers.Add(pair.Key, pair.Value);
            }

            // Add all common headers defined in ServiceClient as default to request.
            // If exists, we will not override the existing headers provided by the
            // ServiceRequest instance.
            foreach (var pair in _headers)
            {
                // Content-Type is a content header, so HttpRequestHeaders.Add would reject it. It
                // is written to the content headers instead, and only when the request has content
                // that does not already set it. For a request without content it is dropped.
                if (pair.Key.ToLower() == "content-type")
                {
                    if (httpRq.Content?.Headers.Contains(pair.Key) == false)
                    {
                        httpRq.Content.Headers.Add(pair.Key, pair.Value.ToString());
                    }

                    continue;
                }

                // Headers from the ServiceRequest were added first and take precedence. A common
                // header with the same name is skipped.
                if (httpRq.Headers.Contains(pair.Key) == false)
                {
                    httpRq.Headers.Add(pair.Key, pair.Value.ToString());
                }
            }

            // As of Obrotro CWS Docs, these headers must be present when making a REST call to Platform API.
            if (httpRq.Headers.Authorization == null)
            {
                httpRq.Headers.Authorization = AddAuthorization(httpRq);
            }

            // Need to get access token by (client_id and client_secret pair) whenever
            // the request needs to go toward Platform API Gateway
            _proofOfIdentityClient?.AddProofHeaderFor(httpRq);

            // !!if someone else has added a transaction id header, leave it be!!
            if (httpRq.Headers.Contains("X-Cws-TransactionId") == false)
            {
                // TryAddWithoutValidation is used because this custom header needs no format
                // checks.
                httpRq.Headers.TryAddWithoutValidation("X-Cws-TransactionId", Guid.NewGuid().ToString());
            }

            return httpRq;
        }

        private CwsAuthorizationHeaderValue AddAuthorization(HttpRequestMessage rq)
        {
            var bearer = _bearerToken;
            var key = _serviceKey;
            
            // An explicit service key from WithServiceKey takes precedence. Otherwise a signed key
            // is created per request, because the descriptor includes the target URL.
            if (key is null && !(_serviceKeyHandler is null))
            {
                var descriptor = new Obrotro.CloudServices.ServiceRuntime.ApiClient.Security.CwsServiceKeyDescriptor
                {
                    ServiceName = this._serviceName,
                    InstanceId = this._instanceId,
                    TargetUrl = rq.RequestUri?.AbsoluteUri,
                    SigningAlgorithm = this._signingAlgorithm
                };

                key = _serviceKeyHandler.CreateKey(descriptor);
            };

            // No Authorization header is set when there is neither a bearer token nor a key, since
            // assigning null leaves it empty.
            if (bearer is null && key is null)
            {
                return null;
            }

            return new CwsAuthorizationHeaderValue(bearer, key);
        }

        private (HttpClient, bool) GetClient()
        {
            // A client built over the shared handler is disposed after each call. Passing false
            // keeps the shared handler alive when it is. An injected HttpClient is never disposed
            // here.
            return _client != null
                ? (_client, false)
                : (new HttpClient(_handler, false) { BaseAddress = _baseUri }, true);
        }
        #endregion

        #region IDisposable
        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Dispose is idempotent, and there are no owned resources to release yet.
            if (_disposed) return;

            if (disposing)
            {
                // Dispose for any field that are disposable. Only a client built from RequestSettings owns its HttpClient.
                if (_ownsClient) _client.Dispose();

                // set for checking
                _disposed = true;
            }
        }

        ~ServiceClient()
        {
            Dispose(disposing: false);
        }
        #endregion
    }
}
