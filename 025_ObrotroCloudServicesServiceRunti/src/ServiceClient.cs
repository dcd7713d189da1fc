namespace Obrotro.CloudServices.ServiceRuntime.ApiClient
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Formatting;
    using System.Net.Http.Headers;
    using System.Threading;
    using System.Threading.Tasks;
    using Obrotro.CloudServices.ServiceRuntime.ApiClient.Connection;
    using Obrotro.CloudServices.ApiModels.JsonConverters;
    using Obrotro.CloudServices.ServiceRuntime.ApiClient.MediaFormatter;
    using Obrotro.CloudServices.ServiceRuntime.ApiClient.Models;
    using Obrotro.CloudServices.ServiceRuntime.ApiClient.Security;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    /// <summary>
    ///     Client used for interacting with a remote service.
    /// </summary>
    public class ServiceClient : IServiceClient, IDisposable
    {
        /// <summary>
        ///     The default request settings.
        /// </summary>
        public static readonly RequestSettings DefaultRequestSettings = new RequestSettings
        {
            MaxRetryCount = 2,
            RetryInterval = 300,
            MaxRedirectCount = 50
        };

        /// <summary>
        /// Shared by all instances and used only to read JSON responses in ReadContentAsync. It
        /// carries TolerantEnumConverter, whereas request bodies are written with the per-instance
        /// formatter's StringEnumConverter.
        /// </summary>
        private static readonly JsonMediaTypeFormatter[] JsonMediaTypeFormatter = new[] { new JsonMediaTypeFormatter { SerializerSettings = new JsonSerializerSettings { Converters = { new TolerantEnumConverter() } } } };

        /// <summary>
        ///     The http client.
        /// </summary>
        private readonly HttpClient _client;

        /// <summary>
        ///     The transaction id generator.
        /// </summary>
        private ITransactionIdGenerator _transactionIdGenerator;

        /// <summary>
        /// The MediaTypeFormatter type
        /// </summary>
        private MediaFormatterType _formatterType;

        /// <summary>
        ///     Initializes a new instance of the <see cref="ServiceClient" /> class.
        /// </summary>
        /// <param name="serviceUri">
        ///     The service Uri.
        /// </param>
        /// <param name="handler">
        ///     The handler responsible for HTTP response messages.
        /// </param>
        /// <param name="disposeHandler">
        ///     If true, dispose of the handler when disposing this service client.
        /// </param>
        public ServiceClient(Uri serviceUri, HttpMessageHandler handler = null, bool disposeHandler = true)
            : this(serviceUri, RequestSettings.Empty, handler, disposeHandler)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="ServiceClient" /> class.
        /// </summary>
        /// <param name="serviceUri">
        ///     The service Uri.
        /// </param>
        /// <param name="parameters">
        ///     The service key parameters.
        /// </param>
        /// <param name="handler">
        ///     The handler responsible for HTTP response messages.
        /// </param>
        /// <param name="disposeHandler">
        ///     If true, dispose of the handler when disposing this service client.
        /// </param>
        public ServiceClient(Uri serviceUri, ServiceKeyParameters parameters, HttpMessageHandler handler = null, bool disposeHandler = true)
            : this(serviceUri, new RequestSettings { ServiceKeyParameters = parameters }, handler, disposeHandler)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="ServiceClient" /> class.
        /// </summary>
        /// <param name="serviceUri">
        ///     The service Uri.
        /// </param>
        /// <param name="settings">
        ///     The request settings.
        /// </param>
        /// <param name="handler">
        ///     The handler responsible for HTTP response messages.
        /// </param>
        /// <param name="disposeHandler">
        ///     If true, dispose of the handler when disposing this service client.
        /// </param>
        public ServiceClient(Uri serviceUri, RequestSettings settings, HttpMessageHandler handler = null, bool disposeHandler = true)
            : this(serviceUri?.OriginalString, ConnectionSettings.Empty, settings, handler, disposeHandler)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="ServiceClient" /> class.
        /// </summary>
        /// <param name="serviceUri">
        ///     The service Uri.
        /// </param>
        /// <param name="handler">
        ///     The handler responsible for HTTP response messages.
        /// </param>
        /// <param name="disposeHandler">
        ///     If true, dispose of the handler when disposing this service client.
        /// </param>
        public ServiceClient(string serviceUri, HttpMessageHandler handler = null, bool disposeHandler = true)
            : this(serviceUri, ConnectionSettings.Empty, RequestSettings.Empty, handler, disposeHandler)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="ServiceClient" /> class.
        /// </summary>
        /// <param name="serviceUri">
        ///     The service Uri.
        /// </param>
        /// <param name="parameters">
        ///     The service key parameters.
        /// </param>
        /// <param name="handler">
        ///     The handler responsible for HTTP response messages.
        /// </param>
        /// <param name="disposeHandler">
        ///     If true, dispose of the handler when disposing this service client.
        /// </param>
        public ServiceClient(string serviceUri, ServiceKeyParameters parameters, HttpMessageHandler handler = null, bool disposeHandler = true)
            : this(serviceUri, ConnectionSettings.Empty, new RequestSettings { ServiceKeyParameters = parameters }, handler, disposeHandler)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceClient" /> class.
        /// </summary>
        /// <param name="serviceUri">The service Uri.</param>
        /// <param name="settings">The request settings.</param>
        /// <param name="formatterType">The type of Media Type Formatters used to serialize and deserialize requests and responses.</param>
        public ServiceClient(Uri serviceUri, RequestSettings settings, MediaFormatterType formatterType)
            : this(serviceUri, settings, null, true)
        {
            // The chained constructor has already selected Json, so this only builds a new
            // formatter when Stream is asked for. This overload always creates its own handler.
            FormatterType = formatterType;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="ServiceClient" /> class.
        /// </summary>
        /// <param name="serviceUri">
        ///     The service Uri.
        /// </param>
        /// <param name="settings">
        ///     The request settings.
        /// </param>
        /// <param name="handler">
        ///     The handler responsible for HTTP response messages.
        /// </param>
        /// <param name="disposeHandler">
        ///     If true, dispose of the handler when disposing this service client.
        /// </param>
        public ServiceClient(string serviceUri, RequestSettings settings, HttpMessageHandler handler = null, bool disposeHandler = true)
            : this(serviceUri, ConnectionSettings.Empty, settings, handler, disposeHandler)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceClient" /> class.
        /// </summary>
        /// <param name="serviceUri">The service Uri.</param>
        /// <param name="settings">The connection settings.</param>
        /// <param name="handler">The handler responsible for HTTP response messages.</param>
        /// <param name="disposeHandler">If true, dispose of the handler when disposing this service client.</param>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Ownership validated")]
        public ServiceClient(string serviceUri, ConnectionSettings settings, HttpMessageHandler handler = null, bool disposeHandler = true)
            : this(serviceUri, settings, RequestSettings.Empty, handler, disposeHandler)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceClient" /> class.
        /// </summary>
        /// <param name="serviceUri">The service Uri.</param>
        /// <param name="connectionSettings">The connection settings.</param>
        /// <param name="settings">The request settings.</param>
        /// <param name="handler">The handler responsible for HTTP response messages.</param>
        /// <param name="disposeHandler">If true, dispose of the handler when disposing this service client.</param>
        public ServiceClient(string serviceUri, ConnectionSettings connectionSettings, RequestSettings settings, HttpMessageHandler handler = null, bool disposeHandler = true)
        {
            // Property initializers run before the constructor body, so the given settings are
            // merged with Optional.Merge onto DefaultRequestSettings before anything else reads
            // RequestSettings.
            SetRequestSettings(settings);

            // A null, relative or malformed URI leaves baseAddress null. The client then has no
            // base address, and BuildRequest sends relative paths unchanged.
            Uri.TryCreate(serviceUri, UriKind.Absolute, out Uri baseAddress);
            ConnectionSettingManager.ConfigureConnection(baseAddress, connectionSettings);

            HttpMessageHandler innerHandler = handler;
            if (handler == null)
            {
                // The client's own handler must not follow redirects itself. If it did, 302
                // responses would never reach HttpRedirectHandler, and the redirect limit, per-hop
                // authorization and origin check would not apply. A handler passed in keeps
                // whatever redirect setting it already has.
                innerHandler = new HttpClientHandler { AllowAutoRedirect = false };
            }

            // The flag governs the redirect handler, and disposing that handler also disposes its
            // inner handler. A caller's handler is therefore disposed with the client only when
            // disposeHandler is true, while a handler created here always is.
            _client = new HttpClient(new HttpRedirectHandler(this, innerHandler), handler == null || disposeHandler) { BaseAddress = baseAddress };
            // HttpClient merges default headers into every message at send time. The language is
            // read from CurrentUICulture once, here, so later culture changes do not reach this
            // client.
            _client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            // The invariant culture (no locale set, as on a bare Linux host) has an empty name,
            // which is no valid language tag; then no Accept-Language is sent.
            if (!string.IsNullOrEmpty(CultureInfo.CurrentUICulture.Name))
            {
                _client.DefaultRequestHeaders.AcceptLanguage.Add(new StringWithQualityHeaderValue(CultureInfo.CurrentUICulture.Name));
            }

            // The timeout is read only here; later SetRequestSettings calls do not change it.
            // Redirect hops run inside the send that received the 302, so a whole redirect chain
            // must finish within that attempt's timeout.
            if (settings.Timeout.HasValue)
            {
                _client.Timeout = settings.Timeout.Value;
            }

            // The generator must exist before any request is built, since ProcessIncomingHeaders
            // calls it without a null check.
            _transactionIdGenerator = new TransactionIdGenerator();
            // Setting Json here builds MediaTypeFormatter even though _formatterType already holds
            // Json; see the setter.
            FormatterType = MediaFormatterType.Json;
        }

        /// <summary>
        ///     Gets the request settings.
        /// </summary>
        public RequestSettings RequestSettings { get; private set; } = DefaultRequestSettings;

        /// <summary>
        ///     Gets the media type formatter.
        /// </summary>
        public MediaTypeFormatter MediaTypeFormatter { get; private set; }

        /// <summary>
        /// Gets or sets the Media Type Formatter to use when serializing and deserializing requests and responses.
        /// </summary>
        public MediaFormatterType FormatterType
        {
            get => _formatterType;
            set
            {
                // _formatterType starts at Json (0). The null check is what lets the first
                // assignment of Json build a formatter instead of returning early with
                // MediaTypeFormatter still null.
                if (MediaTypeFormatter != null && _formatterType == value)
                {
                    return;
                }

                _formatterType = value;
                // A new formatter instance is created on every change of type. It writes request
                // bodies and serves stream reads, while JSON response reads use the shared static
                // formatter.
                MediaTypeFormatter = GetMediaTyeFormatter(_formatterType);
            }
        }

        /// <summary>
        ///     Gets or sets the transaction id generator.
        /// </summary>
        public ITransactionIdGenerator TransactionIdGenerator
        {
            get => _transactionIdGenerator;

            // Null is rejected because every message built asks the generator for a transaction id
            // whenever the header is missing.
            set => _transactionIdGenerator = value ?? throw new ArgumentNullException(nameof(value));
        }

        /// <summary>
        ///     Releases all resource used by this <see cref="ServiceClient" />.
        /// </summary>
        /// <remarks>
        ///     Call <see cref="Dispose()" /> when you are finished using the <see cref="ServiceClient" />. The
        ///     <see cref="Dispose()" /> method leaves the <see cref="ServiceClient" /> in an unusable state. After calling
        ///     <see cref="Dispose()" />, you must release all references to the <see cref="ServiceClient" /> so the garbage
        ///     collector can reclaim the memory that the <see cref="ServiceClient" /> was occupying.
        /// </remarks>
        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        /// <summary>
        ///     Releases the unmanaged resources used by the <see cref="ServiceClient" /> and optionally releases the managed
        ///     resources.
        /// </summary>
        /// <param name="disposing">
        ///     true to release both managed and unmanaged resources; false to release only unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing the HttpClient disposes the redirect handler and, depending on the
                // constructor flag, the inner handler. Requests still running on this client are
                // cancelled by it.
                _client?.Dispose();
            }
        }

        /// <summary>
        ///     Gets the base address.
        /// </summary>
        public Uri BaseAddress => _client.BaseAddress;

        /// <summary>
        ///     Sets request settings.
        /// </summary>
        /// <param name="settings">
        ///     The request settings.
        /// </param>
        public void SetRequestSettings(RequestSettings settings)
        {
            // Merged with Optional.Merge onto the current value. Calls without a settings argument
            // read RequestSettings when they start, so a change here affects only calls started
            // afterwards.
            RequestSettings = Optional.Merge(RequestSettings, settings);
        }

        /// <summary>
        ///     Sends a HTTP GET request to the specified <paramref name="path" />.
        /// </summary>
        /// <param name="path">
        ///     The path to be used as the Uri.
        /// </param>
        /// <param name="parameters">
        ///     The key/value pairs that will be used to build up the query string.
        /// </param>
        /// <returns>
        ///     A <see cref="Task" /> of type <see cref="HttpResponseMessage" /> representing the HTTP response.
        /// </returns>
        /// <remarks>
        ///     If any of the key/value pairs are null, they will be filtered out of the query string anyway.
        /// </remarks>
        public Task<HttpResponseMessage> RawGetAsync(string path, params KeyValuePair<string, string>[] parameters)
        {
            // Overloads without a settings argument pass the client's RequestSettings as read at
            // the time of the call.
            return RawGetAsync(RequestSettings, path, parameters);
        }

        /// <summary>
        ///     Sends a HTTP GET request to the specified <paramref name="path" />.
        /// </summary>
        /// <param name="settings">
        ///     The request settings.
        /// </param>
        /// <param name="path">
        ///     The path to be used as the Uri.
        /// </param>
        /// <param name="parameters">
        ///     The key/value pairs that will be used to build up the query string.
        /// </param>
        /// <returns>
        ///     A <see cref="Task" /> of type <see cref="HttpResponseMessage" /> representing the HTTP response.
        /// </returns>
        /// <remarks>
        ///     If any of the key/value pairs are null, they will be filtered out of the query string anyway.
        /// </remarks>
        public Task<HttpResponseMessage> RawGetAsync(RequestSettings settings, string path, params KeyValuePair<string, string>[] parameters)
        {
            return RawGetAsync(CancellationToken.None, settings, path, parameters);
        }

        /// <summary>
        ///     Sends a HTTP GET request to the specified <paramref name="path" />.
        /// </summary>
        /// <param name="cancellationToken">
        ///     The cancellation token.
        /// </param>
        /// <param name="path">
        ///     The path to be used as the Uri.
        /// </param>
        /// <param name="parameters">
        ///     The key/value pairs that will be used to build up the query string.
        /// </param>
        /// <returns>
        ///     A <see cref="Task" /> of type <see cref="HttpResponseMessage" /> representing the HTTP response.
        /// </returns>
        /// <remarks>
        ///     If any of the key/value pairs are null, they will be filtered out of the query string anyway.
        /// </remarks>
        public Task<HttpResponseMessage> RawGetAsync(CancellationToken cancellationToken, string path, params KeyValuePair<string, string>[] parameters)
        {
            return RawGetAsync(cancellationToken, RequestSettings, path, parameters);
        }

        /// <summary>
        ///     Sends a HTTP GET request to the specified <paramref name="path" />.
        /// </summary>
        /// <param name="cancellationToken">
        ///     The cancellation token.
        /// </param>
        /// <param name="settings">
        ///     The request settings.
        /// </param>
        /// <param name="path">
        ///     The path to be used as the Uri.
        /// </param>
        /// <param name="parameters">
        ///     The key/value pairs that will be used to build up the query string.
        /// </param>
        /// <returns>
        ///     A <see cref="Task" /> of type <see cref="HttpResponseMessage" /> representing the HTTP response.
        /// </returns>
        /// <remarks>
        ///     If any of the key/value pairs are null, they will be filtered out of the query string anyway.
        /// </remarks>
        public Task<HttpResponseMessage> RawGetAsync(CancellationToken cancellationToken, RequestSettings settings, string path, params KeyValuePair<string, string>[] parameters)
        {
            // The URI is built once. The factory below runs once per attempt and once per redirect
            // hop, each time returning a new message for the same URI.
            string requestUri = UriHelper.BuildEscapedUri(path, parameters);

            HttpRequestMessage Function()
            {
                return new HttpRequestMessage(HttpMethod.Get, requestUri);
            }

            return RawSendAsync(Function, settings, cancellationToken);
        }

        /// <summary>
        ///     Sends a HTTP POST request to the specified <paramref name="path" />.
        /// </summary>
        /// <param name="path">
        ///     The path to be used as the Uri.
        /// </param>
        /// <param name="contentFunc">
        ///     The function used to build the HTTP content to be sent.
        /// </param>
        /// <param name="parameters">
        ///     The key/value pairs that will be used to build up the query string.
        /// </param>
        /// <returns>
        ///     A <see cref="Task" /> of type <see cref="HttpResponseMessage" /> representing the HTTP response.
        /// </returns>
        /// <remarks>
        ///     If any of the key/value pairs are null, they will be filtered out of the query string anyway.
        /// </remarks>
        public Task<HttpResponseMessage> RawPostAsync(string path, Func<HttpContent> contentFunc, params KeyValuePair<string, string>[] parameters)
        {
            return RawPostAsync(RequestSettings, path, contentFunc, parameters);
        }

        /// <summary>
        ///     Sends a HTTP POST request to the specified <paramref name="path" />.
        /// </summary>
        /// <param name="settings">
        ///     The request settings.
        /// </param>
        /// <param name="path">
        ///     The path to be used as the Uri.
        /// </param>
        /// <param name="contentFunc">
        ///     The function used to build the HTTP content to be sent.
        /// </param>
        /// <param name="parameters">
        ///     The key/value pairs that will be used to build up the query string.
        /// </param>
        /// <returns>
        ///     A <see cref="Task" /> of type <see cref="HttpResponseMessage" /> representing the HTTP response.
        /// </returns>
        /// <remarks>
        ///     If any of the key/value pairs are null, they will be filtered out of the query string anyway.
        /// </remarks>
        public Task<HttpResponseMessage> RawPostAsync(RequestSettings settings, string path, Func<HttpContent> contentFunc, params KeyValuePair<string, string>[] parameters)
        {
            return RawPostAsync(CancellationToken.None, settings, path, contentFunc, parameters);
        }

        /// <summary>
        ///     Sends a HTTP POST request to the specified Uri as an asynchronous operation.
        /// </summary>
        /// <param name="cancellationToken">
        ///     The cancellation token.
        /// </param>
        /// <param name="path">
        ///     The path to be used as the Uri.
        /// </param>
        /// <param name="contentFunc">
        ///     The function used to build the HTTP content to be sent.
        /// </param>
        /// <param name="parameters">
        ///     The key/value pairs that will be used to build up the query string.
        /// </param>
        /// <returns>
        ///     A <see cref="Task" /> of type <see cref="HttpResponseMessage" /> representing the HTTP response.
        /// </returns>
        /// <remarks>
        ///     If any of the key/value pairs are null, they will be filtered out of the query string anyway.
        /// </remarks>
        public Task<HttpResponseMessage> RawPostAsync(CancellationToken cancellationToken, string path, Func<HttpContent> contentFunc, params KeyValuePair<string, string>[] parameters)
        {
            return RawPostAsync(cancellationToken, RequestSettings, path, contentFunc, parameters);
        }

        /// <summary>
        ///     Sends a HTTP POST request to the specified Uri as an asynchronous operation.
        /// </summary>
        /// <param name="cancellationToken">
        ///     The cancellation token.
        /// </param>
        /// <param name="settings">
        ///     The request settings.
        /// </param>
        /// <param name="path">
        ///     The path to be used as the Uri.
        /// </param>
        /// <param name="contentFunc">
        ///     The function used to build the HTTP content to be sent.
        /// </param>
        /// <param name="parameters">
        ///     The key/value pairs that will be used to build up the query string.
        /// </param>
        /// <returns>
        ///     A <see cref="Task" /> of type <see cref="HttpResponseMessage" /> representing the HTTP response.
        /// </returns>
        /// <remarks>
        ///     If any of the key/value pairs are null, they will be filtered out of the query string anyway.
        /// </remarks>
        public Task<HttpResponseMessage> RawPostAsync(CancellationToken cancellationToken, RequestSettings settings, string path, Func<HttpContent> contentFunc, params KeyValuePair<string, string>[] parameters)
        {
            string requestUri = UriHelper.BuildEscapedUri(path, parameters);

            HttpRequestMessage Function()
            {
                HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Post, requestUri);
                // The content factory is invoked on every attempt, so every retry and redirect hop
                // gets fresh content. Without a factory the message has no body.
                if (contentFunc != null)
                {
                    message.Content = contentFunc.Invoke();
                }

                return message;
            }

            return RawSendAsync(Function, settings, cancellationToken);
        }

        /// <summary>
        ///     Sends a typed request via HTTP POST to the specified Uri.
        /// </summary>
        /// <typeparam name="TRequest">
        ///     The request type.
        /// </typeparam>
        /// <param name="path">
        ///     The path to be used as the Uri.
        /// </param>
        /// <param name="request">
        ///     The request to be serialized.
        /// </param>
        /// <param name="parameters">
        ///     The key/value pairs that will be used to build up the query string.
        /// </param>
        /// <returns>
        ///     A <see cref="Task" /> of type <see cref="HttpResponseMessage" /> representing the HTTP response.
        /// </returns>
        /// <remarks>
        ///     If any of the key/value pairs are null, they will be filtered out of the query string anyway.
        /// </remarks>
        public Task<HttpResponseMessage> RawPostJsonAsync<TRequest>(string path, TRequest request, params KeyValuePair<string, string>[] parameters)
        {
            return RawPostJsonAsync(RequestSettings, path, request, parameters);
        }

        /// <summary>
        ///     Sends a typed request via HTTP POST to the specified Uri.
        /// </summary>
        /// <typeparam name="TRequest">
        ///     The request type.
        /// </typeparam>
        /// <param name="settings">
        ///     The request settings.
        /// </param>
        /// <param name="path">
        ///     The path to be used as the Uri.
        /// </param>
        /// <param name="request">
        ///     The request to be serialized.
        /// </param>
        /// <param name="parameters">
        ///     The key/value pairs that will be used to build up the query string.
        /// </param>
        /// <returns>
        ///     A <see cref="Task" /> of type <see cref="HttpResponseMessage" /> representing the HTTP response.
        /// </returns>
        /// <remarks>
        ///     If any of the key/value pairs are null, they will be filtered out of the query string anyway.
        /// </remarks>
        public Task<HttpResponseMessage> RawPostJsonAsync<TRequest>(RequestSettings settings, string path, TRequest request, params KeyValuePair<string, string>[] parameters)
        {
            return RawPostJsonAsync(CancellationToken.None, settings, path, request, parameters);
        }

        /// <summary>
        ///     Sends a HTTP POST request to the specified Uri as an asynchronous operation.
        /// </summary>
        /// <typeparam name="TRequest">
        ///     The request type.
        /// </typeparam>
        /// <param name="cancellationToken">
        ///     The cancellation token.
        /// </param>
        /// <param name="path">
        ///     The path to be used as the Uri.
        /// </param>
        /// <param name="request">
        ///     The request to be serialized.
        /// </param>
        /// <param name="parameters">
        ///     The key/value pairs that will be used to build up the query string.
        /// </param>
        /// <returns>
        ///     A <see cref="Task" /> of type <see cref="HttpResponseMessage" /> representing the HTTP response.
        /// </returns>
        /// <remarks>
        ///     If any of the key/value pairs are null, they will be filtered out of the query string anyway.
        /// </remarks>
        public Task<HttpResponseMessage> RawPostJsonAsync<TRequest>(CancellationToken cancellationToken, string path, TRequest request, params KeyValuePair<string, string>[] parameters)
        {
            return RawPostJsonAsync(cancellationToken, RequestSettings, path, request, parameters);
        }

        /// <summary>
        ///     Sends a HTTP POST request to the specified Uri as an asynchronous operation.
        /// </summary>
        /// <typeparam name="TRequest">
        ///     The request type.
        /// </typeparam>
        /// <param name="cancellationToken">
        ///     The cancellation token.
        /// </param>
        /// <param name="settings">
        ///     The request settings.
        /// </param>
        /// <param name="path">
        ///     The path to be used as the Uri.
        /// </param>
        /// <param name="request">
        ///     The request to be serialized.
        /// </param>
        /// <param name="parameters">
        ///     The key/value pairs that will be used to build up the query string.
        /// </param>
        /// <returns>
        ///     A <see cref="Task" /> of type <see cref="HttpResponseMessage" /> representing the HTTP response.
        /// </returns>
        /// <remarks>
        ///     If any of the key/value pairs are null, they will be filtered out of the query string anyway.
        /// </remarks>
        public Task<HttpResponseMessage> RawPostJsonAsync<TRequest>(CancellationToken cancellationToken, RequestSettings settings, string path, TRequest request, params KeyValuePair<string, string>[] parameters)
        {
            // The method is not async, so this is thrown at call time rather than as a faulted
            // task. When reached through PostJsonAsync it surfaces from the awaited task instead.
            if (FormatterType != MediaFormatterType.Json)
            {
                throw new ArgumentException($"Invalid media type formatter {FormatterType}");
            }

            // The lambda captures request and serializes it again on every attempt and redirect
            // hop.
            return RawPostAsync(cancellationToken, settings, path, () => GetRequestContent(request), parameters);
        }

        /// <summary>
        ///     Sends a HTTP PUT request to the specified <paramref name="path" />.
        /// </summary>
        /// <param name="path">
        ///     The path to be used as the Uri.
        /// </param>
        /// <param name="contentFunc">
        ///     The function used to build the HTTP content to be sent.
        /// </param>
        /// <param name="parameters">
        ///     The key/value pairs that will be used to build up the query string.
        /// </param>
        /// <returns>
        ///     A <see cref="Task" /> of type <see cref="HttpResponseMessage" /> representing the HTTP response.
        /// </returns>
        /// <remarks>
        ///     If any of the key/value pairs are null, they will be filtered out of the query string anyway.
        /// </remarks>
        public Task<HttpResponseMessage> RawPutAsync(string path, Func<HttpContent> contentFunc, params KeyValuePair<string, string>[] parameters)
        {
            return RawPutAsync(RequestSettings, path, contentFunc, parameters);
        }

        /// <summary>
        ///     Sends a HTTP PUT request to the specified <paramref name="path" />.
        /// </summary>
        /// <param name="settings">
        ///     The request settings.
        /// </param>
        /// <param name="path">
        ///     The path to be used as the Uri.
        /// </param>
        /// <param name="contentFunc">
        ///     The function used to build the HTTP content to be sent.
        /// </param>
        /// <param name="parameters">
        ///     The key/value pairs that will be used to build up the query string.
        /// </param>
        /// <returns>
        ///     A <see cref="Task" /> of type <see cref="HttpResponseMessage" /> representing the HTTP response.
        /// </returns>
        /// <remarks>
        ///     If any of the key/value pairs are null, they will be filtered out of the query string anyway.
        /// </remarks>
        public Task<HttpResponseMessage> RawPutAsync(RequestSettings settings, string path, Func<HttpContent> contentFunc, params KeyValuePair<string, string>[] parameters)
        {
            return RawPutAsync(CancellationToken.None, settings, path, contentFunc, parameters);
        }

        /// <summary>
        ///     Sends a HTTP PUT request to the specified <paramref name="path" />.
        /// </summary>
        /// <param name="cancellationToken">
        ///     The cancellation token.
        /// </param>
        /// <param name="path">
        ///     The path to be used as the Uri.
        /// </param>
        /// <param name="contentFunc">
        ///     The function used to build the HTTP content to be sent.
        /// </param>
        /// <param name="parameters">
        ///     The key/value pairs that will be used to build up the query string.
        /// </param>
        /// <returns>
        ///     A <see cref="Task" /> of type <see cref="HttpResponseMessage" /> representing the HTTP response.
        /// </returns>
        /// <remarks>
        ///     If any of the key/value pairs are null, they will be filtered out of the query string anyway.
        /// </remarks>
        public Task<HttpResponseMessage> RawPutAsync(CancellationToken cancellationToken, string path, Func<HttpContent> contentFunc, params KeyValuePair<string, string>[] parameters)
        {
            return RawPutAsync(cancellationToken, RequestSettings, path, contentFunc, parameters);
        }

        /// <summary>
        ///     Sends a HTTP PUT request to the specified <paramref name="path" />.
        /// </summary>
        /// <param name="cancellationToken">
        ///     The cancellation token.
        /// </param>
        /// <param name="settings">
        ///     The request settings.
        /// </param>
        /// <param name="path">
        ///     The path to be used as the Uri.
        /// </param>
        /// <param name="contentFunc">
        ///     The function used to build the HTTP content to be sent.
        /// </param>
        /// <param name="parameters">
        ///     The key/value pairs that will be used to build up the query string.
        /// </param>
        /// <returns>
        ///     A <see cref="Task" /> of type <see cref="HttpResponseMessage" /> representing the HTTP response.
        /// </returns>
        /// <remarks>
        ///     If any of the key/value pairs are null, they will be filtered out of the query string anyway.
        /// </remarks>
        public Task<HttpResponseMessage> RawPutAsync(CancellationToken cancellationToken, RequestSettings settings, string path, Func<HttpContent> contentFunc, params KeyValuePair<string, string>[] parameters)
        {
            string requestUri = UriHelper.BuildEscapedUri(path, parameters);

            HttpRequestMessage Function()
            {
                HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Put, requestUri);
                if (contentFunc != null)
                {
                    message.Content = contentFunc.Invoke();
                }

                return message;
            }

            return RawSendAsync(Function, settings, cancellationToken);
        }

        /// <summary>
        ///     Sends a typed request to the specified <paramref name="path" />.
        /// </summary>
        /// <typeparam name="TRequest">
        ///     The request type.
        /// </typeparam>
        /// <param name="path">
        ///     The path to be used as the Uri.
        /// </param>
        /// <param name="request">
        ///     The request to be serialized.
        /// </param>
        /// <param name="parameters">
        ///     The key/value pairs that will be used to build up the query string.
        /// </param>
        /// <returns>
        ///     A <see cref="Task" /> of type <see cref="HttpResponseMessage" /> representing the HTTP response.
        /// </returns>
        /// <remarks>
        ///     If any of the key/value pairs are null, they will be filtered out of the query string anyway.
        /// </remarks>
        public Task<HttpResponseMessage> RawPutJsonAsync<TRequest>(string path, TRequest request, params KeyValuePair<string, string>[] parameters)
        {
            return RawPutJsonAsync(RequestSettings, path, request, parameters);
        }

        /// <summary>
        ///     Sends a typed request to the specified <paramref name="path" />.
        /// </summary>
        /// <typeparam name="TRequest">
        ///     The request type.
        /// </typeparam>
        /// <param name="settings">
        ///     The request settings.
        /// </param>
        /// <param name="path">
        ///     The path to be used as the Uri.
        /// </param>
        /// <param name="request">
        ///     The request to be serialized.
        /// </param>
        /// <param name="parameters">
        ///     The key/value pairs that will be used to build up the query string.
        /// </param>
        /// <returns>
        ///     A <see cref="Task" /> of type <see cref="HttpResponseMessage" /> representing the HTTP response.
        /// </returns>
        /// <remarks>
        ///     If any of the key/value pairs are null, they will be filtered out of the query string anyway.
        /// </remarks>
        public Task<HttpResponseMessage> RawPutJsonAsync<TRequest>(RequestSettings settings, string path, TRequest request, params KeyValuePair<string, string>[] parameters)
        {
            return RawPutJsonAsync(CancellationToken.None, settings, path, request, parameters);
        }

        /// <summary>
        ///     Sends a typed request to the specified <paramref name="path" />.
        /// </summary>
        /// <typeparam name="TRequest">
        ///     The request type.
        /// </typeparam>
        /// <param name="cancellationToken">
        ///     The cancellation token.
        /// </param>
        /// <param name="path">
        ///     The path to be used as the Uri.
        /// </param>
        /// <param name="request">
        ///     The request to be serialized.
        /// </param>
        /// <param name="parameters">
        ///     The key/value pairs that will be used to build up the query string.
        /// </param>
        /// <returns>
        ///     A <see cref="Task" /> of type <see cref="HttpResponseMessage" /> representing the HTTP response.
        /// </returns>
        /// <remarks>
        ///     If any of the key/value pairs are null, they will be filtered out of the query string anyway.
        /// </remarks>
        public Task<HttpResponseMessage> RawPutJsonAsync<TRequest>(CancellationToken cancellationToken, string path, TRequest request, params KeyValuePair<string, string>[] parameters)
        {
            return RawPutJsonAsync(cancellationToken, RequestSettings, path, request, parameters);
        }

        /// <summary>
        ///     Sends a typed request to the specified <paramref name="path" />.
        /// </summary>
        /// <typeparam name="TRequest">
        ///     The request type.
        /// </typeparam>
        /// <param name="cancellationToken">
        ///     The cancellation token.
        /// </param>
        /// <param name="settings">
        ///     The request settings.
        /// </param>
        /// <param name="path">
        ///     The path to be used as the Uri.
        /// </param>
        /// <param name="request">
        ///     The request to be serialized.
        /// </param>
        /// <param name="parameters">
        ///     The key/value pairs that will be used to build up the query string.
        /// </param>
        /// <returns>
        ///     A <see cref="Task" /> of type <see cref="HttpResponseMessage" /> representing the HTTP response.
        /// </returns>
        /// <remarks>
        ///     If any of the key/value pairs are null, they will be filtered out of the query string anyway.
        /// </remarks>
        public Task<HttpResponseMessage> RawPutJsonAsync<TRequest>(CancellationToken cancellationToken, RequestSettings settings, string path, TRequest request, params KeyValuePair<string, string>[] parameters)
        {
            if (FormatterType != MediaFormatterType.Json)
            {
                throw new ArgumentException($"Invalid media type formatter {FormatterType}");
            }

            return RawPutAsync(cancellationToken, settings, path, () => GetRequestContent(request), parameters);
        }

        /// <summary>
        ///     Sends a HTTP DELETE request to the specified <paramref name="path" />.
        /// </summary>
        /// <param name="path">
        ///     The path to be used as the Uri.
        /// </param>
        /// <param name="parameters">
        ///     The key/value pairs that will be used to build up the query string.
        /// </param>
        /// <returns>
        ///     A <see cref="Task" /> of type <see cref="HttpResponseMessage" /> representing the HTTP response.
        /// </returns>
        /// <remarks>
        ///     If any of the key/value pairs are null, they will be filtered out of the query string anyway.
        /// </remarks>
        public Task<HttpResponseMessage> RawDeleteAsync(string path, params KeyValuePair<string, string>[] parameters)
        {
            return RawDeleteAsync(RequestSettings, path, parameters);
        }

        /// <summary>
        ///     Sends a HTTP DELETE request to the specified <paramref name="path" />.
        /// </summary>
        /// <param name="settings">
        ///     The request settings.
        /// </param>
        /// <param name="path">
        ///     The path to be used as the Uri.
        /// </param>
        /// <param name="parameters">
        ///     The key/value pairs that will be used to build up the query string.
        /// </param>
        /// <returns>
        ///     A <see cref="Task" /> of type <see cref="HttpResponseMessage" /> representing the HTTP response.
        /// </returns>
        /// <remarks>
        ///     If any of the key/value pairs are null, they will be filtered out of the query string anyway.
        /// </remarks>
        public Task<HttpResponseMessage> RawDeleteAsync(RequestSettings settings, string path, params KeyValuePair<string, string>[] parameters)
        {
            return RawDeleteAsync(CancellationToken.None, settings, path, parameters);
        }

        /// <summary>
        ///     Sends a HTTP DELETE request to the specified <paramref name="path" />.
        /// </summary>
        /// <param name="cancellationToken">
        ///     The cancellation token.
        /// </param>
        /// <param name="path">
        ///     The path to be used as the Uri.
        /// </param>
        /// <param name="parameters">
        ///     The key/value pairs that will be used to build up the query string.
        /// </param>
        /// <returns>
        ///     A <see cref="Task" /> of type <see cref="HttpResponseMessage" /> representing the HTTP response.
        /// </returns>
        /// <remarks>
        ///     If any of the key/value pairs are null, they will be filtered out of the query string anyway.
        /// </remarks>
        public Task<HttpResponseMessage> RawDeleteAsync(CancellationToken cancellationToken, string path, params KeyValuePair<string, string>[] parameters)
        {
            return RawDeleteAsync(cancellationToken, RequestSettings, path, parameters);
        }

        /// <summary>
        ///     Sends a HTTP DELETE request to the specified <paramref name="path" />.
        /// </summary>
        /// <param name="cancellationToken">
        ///     The cancellation token.
        /// </param>
        /// <param name="settings">
        ///     The request settings.
        /// </param>
        /// <param name="path">
        ///     The path to be used as the Uri.
        /// </param>
        /// <param name="parameters">
        ///     The key/value pairs that will be used to build up the query string.
        /// </param>
        /// <returns>
        ///     A <see cref="Task" /> of type <see cref="HttpResponseMessage" /> representing the HTTP response.
        /// </returns>
        /// <remarks>
        ///     If any of the key/value pairs are null, they will be filtered out of the query string anyway.
        /// </remarks>
        public Task<HttpResponseMessage> RawDeleteAsync(CancellationToken cancellationToken, RequestSettings settings, string path, params KeyValuePair<string, string>[] parameters)
        {
            string requestUri = UriHelper.BuildEscapedUri(path, parameters);

            HttpRequestMessage Function()
            {
                return new HttpRequestMessage(HttpMethod.Delete, requestUri);
            }

            return RawSendAsync(Function, settings, cancellationToken);
        }

        /// <summary>
        ///     Sends a typed request to the specified <paramref name="path" />.
        /// </summary>
        /// <typeparam name="TRequest">
        ///     The request type.
        /// </typeparam>
        /// <param name="cancellationToken">
        ///     The cancellation token.
        /// </param>
        /// <param name="path">
        ///     The path to be used as the Uri.
        /// </param>
        /// <param name="request">
        ///     The request request.
        /// </param>
        /// <param name="parameters">
        ///     The key/value pairs that will be used to build up the query string.
        /// </param>
        /// <returns>
        ///     A <see cref="Task" /> of type <see cref="HttpResponseMessage" /> representing the HTTP response.
        /// </returns>
        /// <remarks>
        ///     If any of the key/value pairs are null, they will be filtered out of the query string anyway.
        /// </remarks>
        public Task<HttpResponseMessage> RawDeleteAsync<TRequest>(CancellationToken cancellationToken, string path, TRequest request, params KeyValuePair<string, string>[] parameters)
        {
            return RawDeleteAsync(cancellationToken, RequestSettings, path, request, parameters);
        }

        /// <summary>
        ///     Sends a typed request to the specified <paramref name="path" />.
        /// </summary>
        /// <typeparam name="TRequest">
        ///     The request type.
        /// </typeparam>
        /// <param name="cancellationToken">
        ///     The cancellation token.
        /// </param>
        /// <param name="settings">
        ///     The request settings.
        /// </param>
        /// <param name="path">
        ///     The path to be used as the Uri.
        /// </param>
        /// <param name="request">
        ///     The request to be serialized.
        /// </param>
        /// <param name="parameters">
        ///     The key/value pairs that will be used to build up the query string.
        /// </param>
        /// <returns>
        ///     A <see cref="Task" /> of type <see cref="HttpResponseMessage" /> representing the HTTP response.
        /// </returns>
        /// <remarks>
        ///     If any of the key/value pairs are null, they will be filtered out of the query string anyway.
        /// </remarks>
        public Task<HttpResponseMessage> RawDeleteAsync<TRequest>(CancellationToken cancellationToken, RequestSettings settings, string path, TRequest request, params KeyValuePair<string, string>[] parameters)
        {
            if (FormatterType != MediaFormatterType.Json)
            {
                throw new ArgumentException($"Invalid media type formatter {FormatterType}");
            }

            // The lambda gives nothing to infer TRequest from, so this call resolves to the
            // Func<HttpContent> overload rather than back to this one.
            return RawDeleteAsync(cancellationToken, settings, path, () => GetRequestContent(request), parameters);
        }

        /// <summary>
        ///     Sends a HTTP DELETE request to the specified <paramref name="path" />.
        /// </summary>
        /// <param name="cancellationToken">
        ///     The cancellation token.
        /// </param>
        /// <param name="settings">
        ///     The request settings.
        /// </param>
        /// <param name="path">
        ///     The request Uri.
        /// </param>
        /// <param name="contentFunc">
        ///     The function used to build the HTTP content to be sent.
        /// </param>
        /// <param name="parameters">
        ///     The key/value pairs that will be used to build up the query string.
        /// </param>
        /// <returns>
        ///     A <see cref="Task" /> of type <see cref="HttpResponseMessage" /> representing the HTTP response.
        /// </returns>
        /// <remarks>
        ///     If any of the key/value pairs are null, they will be filtered out of the query string anyway.
        /// </remarks>
        public Task<HttpResponseMessage> RawDeleteAsync(CancellationToken cancellationToken, RequestSettings settings, string path, Func<HttpContent> contentFunc, params KeyValuePair<string, string>[] parameters)
        {
            string requestUri = UriHelper.BuildEscapedUri(path, parameters);
            HttpRequestMessage Function()
            {
                HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Delete, requestUri);
                if (contentFunc != null)
                {
                    message.Content = contentFunc.Invoke();
                }

                return message;
            }

            // DELETE may carry a body here. The factory builds it on every attempt, as for POST
            // and PUT.
            return RawSendAsync(Function, settings, cancellationToken);
        }

        /// <summary>
        ///     Sends an HTTP request as an asynchronous operation.
        /// </summary>
        /// <param name="requestFunc">
        ///     The request.
        /// </param>
        /// <param name="cancellationToken">
        ///     The cancellation token.
        /// </param>
        /// <returns>
        ///     A <see cref="Task" /> of type <see cref="HttpResponseMessage" /> representing the HTTP response.
        /// </returns>
        protected Task<HttpResponseMessage> RawSendAsync(Func<HttpRequestMessage> requestFunc, CancellationToken cancellationToken)
        {
            // Uses the client's RequestSettings as read at the time of the call.
            return RawSendAsync(requestFunc, RequestSettings, cancellationToken);
        }

        /// <summary>
        /// Sends an HTTP request as an asynchronous operation.
        /// </summary>
        /// <param name="requestFunc">The request.</param>
        /// <param name="settings">The request settings.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>
        /// A <see cref="Task" /> of type <see cref="HttpResponseMessage" /> representing the HTTP response.
        /// </returns>
        protected Task<HttpResponseMessage> RawSendAsync(Func<HttpRequestMessage> requestFunc, RequestSettings settings, CancellationToken cancellationToken)
        {
            // By default the whole body is buffered before this returns. The overload below
            // accepts ResponseHeadersRead for streaming.
            return RawSendAsync(requestFunc, settings, HttpCompletionOption.ResponseContentRead, cancellationToken);
        }

        /// <summary>
        /// Sends an HTTP request as an asynchronous operation.
        /// </summary>
        /// <param name="requestFunc">The request.</param>
        /// <param name="settings">The request settings.</param>
        /// <param name="completionOption">
        /// An HTTP completion option value that indicates when the operation should be considered completed.
        /// </param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A <see cref="Task" /> of type <see cref="HttpResponseMessage" /> representing the HTTP response.</returns>
        protected async Task<HttpResponseMessage> RawSendAsync(Func<HttpRequestMessage> requestFunc, RequestSettings settings, HttpCompletionOption completionOption, CancellationToken cancellationToken)
        {
            HttpResponseMessage response = null;

            // The attempt count comes from the per-call settings, then the client's
            // RequestSettings, then 0. It is clamped at 0, so a negative value still allows one
            // send. With the defaults (2 retries, 300 ms) a request is sent at most 3 times, with
            // at most 600 ms of waiting between sends.
            int maxRetryCount = Math.Max(settings.MaxRetryCount.GetValueOrDefault(RequestSettings.MaxRetryCount.GetValueOrDefault(0)), 0);
            int interval = settings.RetryInterval.GetValueOrDefault(RequestSettings.RetryInterval.GetValueOrDefault(0));
            int retryCount = maxRetryCount;

            // The loop counts down from maxRetryCount to 0 with one send per pass, so there are
            // maxRetryCount + 1 attempts in all. It leaves early on a response that
            // ShouldRetryRequest declines. Otherwise it ends after the last attempt and returns
            // that attempt's response, so a response returned from here is never null.
            while (retryCount >= 0)
            {
                // A response kept only because it asked for a retry is released before the next
                // attempt. The last such response is not released here, because the loop ends
                // first and it is returned.
                if (response != null)
                {
                    response.Dispose();
                    response = null;
                }

                try
                {
                    // A fresh message is built from the factory on every attempt and disposed when
                    // the attempt ends, because HttpClient refuses to send the same
                    // HttpRequestMessage twice. The factory also rebuilds the content each time.
                    using (HttpRequestMessage request = BuildRequest(requestFunc, settings))
                    {
                        // In the default completion mode the body is buffered before the request
                        // is disposed at the end of the using.
                        response = await _client.SendAsync(request, completionOption, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                        // Breaking out of the using disposes the request, while the response is
                        // kept for the caller.
                        if (!ShouldRetryRequest(response))
                        {
                            break;
                        }
                    }
                }
                catch (TaskCanceledException ex)
                {
                    // A cancellation is retried only while attempts remain and the exception's own
                    // token is not cancelled. A cancelled token, or a cancellation on the last
                    // attempt, is rethrown. When it is swallowed, response is still null and the
                    // next pass sends again.
                    if (retryCount == 0 || ex.CancellationToken.IsCancellationRequested)
                    {
                        throw;
                    }
                }
                catch (Exception ex)
                {
                    // Any other failure is traced and rethrown without a retry. A response already
                    // received in this attempt, for example when an override of ShouldRetryRequest
                    // throws, is disposed first.
                    System.Diagnostics.Trace.WriteLine(ex);
                    response?.Dispose();
                    throw;
                }

                // The wait is skipped after the last attempt and whenever interval is 0 or less.
                // It observes the caller's token, so cancelling during the wait throws out of the
                // method.
                if (interval > 0 && retryCount > 0)
                {
                    await Task.Delay(TimeSpan.FromMilliseconds(interval), cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                }

                retryCount--;
            }

            return response;
        }

        /// <summary>
        /// Builds the request.
        /// </summary>
        /// <param name="requestFunc">The request function.</param>
        /// <param name="settings">The request settings.</param>
        /// <returns>
        /// A <see cref="HttpRequestMessage" /> representing the requested communication with the service.
        /// </returns>
        private HttpRequestMessage BuildRequest(Func<HttpRequestMessage> requestFunc, RequestSettings settings)
        {
            var request = requestFunc.Invoke();
            // State is attached only when it is missing. The redirect handler attaches the
            // existing state before this runs, so its redirect count and origin flag carry over
            // instead of being reset.
            if (!request.Properties.ContainsKey(RequestState.PropertyName))
            {
                // The factory and settings travel with the message so the redirect handler can
                // rebuild the same request, with the same method and body, for the next hop.
                request.Properties[RequestState.PropertyName] = new RequestState { RequestFactory = requestFunc, RequestSettings = settings };
            }

            // Relative URIs are joined to the base address here rather than by HttpClient, because
            // BuildServiceKey below signs request.RequestUri.AbsoluteUri, which needs an absolute
            // URI. The join keeps the base path. A base ending in "/api/" with "items?x=1" or
            // "/items?x=1" ends in "/api/items?x=1", and with "?x=1" it ends in "/api?x=1".
            if (_client.BaseAddress != null && request.RequestUri != null && !request.RequestUri.IsAbsoluteUri)
            {
                var requestUri = request.RequestUri.ToString().Trim();
                // Trailing slashes are cut from the base so that a leading slash on the relative
                // part does not produce a doubled slash at the seam.
                var baseUri = _client.BaseAddress.ToString().TrimEnd('/');

                // A relative part that starts with "/" or "?" is appended directly; anything else
                // gets one "/" in front.
                var separator = requestUri.StartsWith("/") || requestUri.StartsWith("?") ? string.Empty : "/";

                request.RequestUri = new Uri(string.Join(separator, baseUri, requestUri), UriKind.RelativeOrAbsolute);
            }

            // Configured headers go on before authorization. An Authorization entry among them is
            // therefore kept by the null check below instead of being replaced. It is still
            // cleared on a redirect to another origin.
            AddRequestHeaders(settings, request);

            // The state was attached above, so this only reads the flag that the redirect handler
            // sets.
            bool redirectedToOtherOrigin = request.Properties[RequestState.PropertyName] is RequestState requestState && requestState.RedirectedToOtherOrigin;
            if (redirectedToOtherOrigin)
            {
                // After any hop to another origin, every later message in that chain goes out with
                // no Authorization header, so neither the bearer token nor a service key is sent
                // there. The flag is never reset, even if a later hop returns to the first origin.
                request.Headers.Authorization = null;
            }
            else if (request.Headers.Authorization == null)
            {
                // The token and the key each come from the per-call settings, then the client's
                // RequestSettings, then null.
                var bearerToken = settings.BearerToken.GetValueOrDefault(RequestSettings.BearerToken.GetValueOrDefault(null));
                var serviceKey = settings.ServiceKey.GetValueOrDefault(RequestSettings.ServiceKey.GetValueOrDefault(null));

                // A signed service key is built only when no explicit key is set. It is signed
                // over the absolute URI of this message, so each attempt and each redirect hop
                // gets a key for its own target. A missing request URI falls back to the base
                // address.
                if (string.IsNullOrEmpty(serviceKey))
                {
                    serviceKey = BuildServiceKey((request.RequestUri ?? _client.BaseAddress), settings.ServiceKeyParameters.GetValueOrDefault(ServiceKeyParameters.Empty));
                }

                // With neither a token nor a key the request goes out without an Authorization
                // header rather than with an empty one.
                if (!string.IsNullOrEmpty(bearerToken) || !string.IsNullOrEmpty(serviceKey))
                {
                    request.Headers.Authorization = new CwsAuthorizationHeaderValue(bearerToken, serviceKey);
                }
            }

            // Incoming headers are applied last, so headers already set by the factory or by
            // configuration take precedence over propagated ones.
            ProcessIncomingHeaders(settings, request);
            return request;
        }

        /// <summary>
        /// Adds the request headers.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="request">The request.</param>
        private void AddRequestHeaders(RequestSettings settings, HttpRequestMessage request)
        {
            // The per-call header set, when present, is used instead of the client's set rather
            // than added to it.
            var headers = settings.Headers.GetValueOrDefault(RequestSettings.Headers.GetValueOrDefault(null));
            if (headers == null)
            {
                return;
            }

            foreach (var header in headers)
            {
                // Content-Type must go on the content headers, since HttpRequestHeaders rejects
                // content headers. It is dropped when there is no body, and it never replaces a
                // type the content already has, such as the application/json set by StringContent
                // in GetRequestContent. The match is on this exact spelling.
                if (header.Key == "Content-Type")
                {
                    if (request.Content != null && !request.Content.Headers.Contains(header.Key))
                    {
                        request.Content.Headers.Add(header.Key, header.Value);
                    }
                }
                else if (!request.Headers.Contains(header.Key))
                {
                    // Other headers are added only when absent, so a header the factory already
                    // set wins over configuration.
                    request.Headers.Add(header.Key, header.Value);
                }
            }
        }

        /// <summary>
        /// Processes the incoming headers.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="request">The request.</param>
        private void ProcessIncomingHeaders(RequestSettings settings, HttpRequestMessage request)
        {
            // The incoming set comes from the per-call settings, or else the client's, and is only
            // read. With none, nothing is propagated, and a generated transaction id is still
            // added.
            var headers = settings.IncomingHeaders.GetValueOrDefault(RequestSettings.IncomingHeaders.GetValueOrDefault(null));

            // PRECONDITIONS: ensure that the outgoing request has the appropriate headers set
            if (!request.Headers.Contains("X-Cws-TransactionId"))
            {
                // BUSINESS LOGIC: attempt to get the transaction id from the incoming request if provided
                string transactionId = _transactionIdGenerator.GetTransactionId();

                // Transaction id precedence is a header already on the request, then the first
                // non-empty incoming value, then a generated one. The generator is called every
                // time the header is missing, including each retry attempt and each redirect hop,
                // even when an incoming value ends up being used.
                if (headers != null && headers.TryGetValues("X-Cws-TransactionId", out var transactionIds))
                {
                    transactionId = transactionIds.FirstOrDefault(id => !string.IsNullOrEmpty(id)) ?? transactionId;
                }

                request.Headers.Add("X-Cws-TransactionId", transactionId);
            }

            // Each header is copied only when the request lacks it. Accept-Language from the
            // client's default headers is not yet part of request.Headers here, so an incoming
            // Accept-Language is still copied onto the request.
            ProcessIncomingHeader(request, "Accept-Language", headers);
            ProcessIncomingHeader(request, "X-CC-Locale", headers);
            ProcessIncomingHeader(request, "X-Cws-Idp-Environment", headers);
        }

        /// <summary>
        /// Processes the incoming header.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="headerName">Name of the header.</param>
        /// <param name="headers">The headers.</param>
        private static void ProcessIncomingHeader(HttpRequestMessage request, string headerName, HttpHeaders headers)
        {
            // BUSINESS LOGIC: if the outgoing request does not have the header, but the incoming request did, propagate it
            if (!request.Headers.Contains(headerName) && headers != null && headers.TryGetValues(headerName, out var value))
            {
                // All values of the incoming header are copied, not only the first.
                request.Headers.Add(headerName, value);
            }
        }

        /// <summary>
        /// Builds the service key.
        /// </summary>
        /// <param name="requestUri">The request URI.</param>
        /// <param name="parameters">The parameters.</param>
        private string BuildServiceKey(Uri requestUri, ServiceKeyParameters parameters)
        {
            // AbsoluteUri needs an absolute URI; BuildRequest joins relative URIs with the base
            // address before calling here. A null URI yields no key.
            string targetUrl = requestUri?.AbsoluteUri;
            if (string.IsNullOrEmpty(targetUrl))
            {
                return null;
            }

            // Each field falls back separately to the client's defaults. Per-call parameters that
            // give only a ServiceName therefore still sign with the client's SigningKey.
            ServiceKeyParameters defaults = RequestSettings.ServiceKeyParameters.GetValueOrDefault(ServiceKeyParameters.Empty);
            string signingKey = parameters.SigningKey.GetValueOrDefault(defaults.SigningKey.GetValueOrDefault(null));
            string serviceName = parameters.ServiceName.GetValueOrDefault(defaults.ServiceName.GetValueOrDefault(null));
            // No key is built without both a signing key and a service name. InstanceId and the
            // algorithm may stay null.
            if (string.IsNullOrEmpty(signingKey) || string.IsNullOrEmpty(serviceName))
            {
                return null;
            }

            try
            {
                string instanceId = parameters.InstanceId.GetValueOrDefault(defaults.InstanceId.GetValueOrDefault(null));
                string algorithm = parameters.SigningAlgorithm.GetValueOrDefault(defaults.SigningAlgorithm.GetValueOrDefault(null));

                // The handler made from the signing key is disposed as soon as the key is created;
                // a new one is made for every message.
                using (var handler = new CwsServiceKeyHandler(signingKey))
                {
                    return handler.CreateKey(
                        new CwsServiceKeyDescriptor
                        {
                            ServiceName = serviceName,
                            InstanceId = instanceId,
                            TargetUrl = targetUrl,
                            SigningAlgorithm = algorithm
                        });
                }
            }
            catch (Exception)
            {
                // Any failure while signing yields null, so the request goes out with only the
                // bearer token, or with no Authorization header, instead of failing.
                return null;
            }
        }

        /// <summary>
        /// Determines whether the response indicates a failed request which should be retried, and an attempt for which the current state of the HTTP client
        /// can support.
        /// </summary>
        /// <param name="response">The HTTP response.</param>
        /// <returns><c>true</c> if the request should be retried; otherwise <c>false</c>.</returns>
        protected virtual bool ShouldRetryRequest(HttpResponseMessage response)
        {
            // Only 205 Reset Content is retried; every other status, including 5xx, is returned at
            // once. Subclasses can widen this, and the result decides whether the loop in
            // RawSendAsync sends again.
            return response.StatusCode == HttpStatusCode.ResetContent;
        }

        /// <summary>
        /// Cancels all pending requests on this instance.
        /// </summary>
        public void CancelPendingRequests()
        {
            // Cancels every in-flight send on this client across all callers, including a send
            // inside a retry loop or a redirect chain. It does not stop a retry wait, which
            // watches only the caller's token.
            _client.CancelPendingRequests();
        }

        private static MediaTypeFormatter GetMediaTyeFormatter(MediaFormatterType type)
        {
            if (type == MediaFormatterType.Stream)
            {
                return new StreamMediaFormatter<MediaStreamModel>();
            }

            // Enums in request bodies are written as their names. This formatter is not used for
            // JSON response reads.
            return new JsonMediaTypeFormatter { SerializerSettings = new JsonSerializerSettings { Converters = { new StringEnumConverter() } } };

        }

        private HttpContent GetRequestContent<TRequest>(TRequest request)
        {
            if (FormatterType != MediaFormatterType.Json)
            {
                return new ObjectContent<TRequest>(request, MediaTypeFormatter);
            }

            // The request is serialized here with the formatter's settings into a UTF-8 string
            // body marked application/json, so the body is complete before it is sent.
            JsonSerializerSettings serializerSettings = (MediaTypeFormatter as JsonMediaTypeFormatter)?.SerializerSettings;
            if (serializerSettings != null)
            {
                return new StringContent(JsonConvert.SerializeObject(request, serializerSettings), System.Text.Encoding.UTF8, "application/json");
            }
            else
            {
                // Without formatter settings Json.NET's defaults apply, so enums would be written
                // as numbers.
                return new StringContent(JsonConvert.SerializeObject(request), System.Text.Encoding.UTF8, "application/json");
            }
        }

        /// <summary>
        ///     Sends a typed request as an asynchronous operation to the specified <paramref name="path" />.
        /// </summary>
        /// <typeparam name="TResponse">
        ///     The response type.
        /// </typeparam>
        /// <param name="path">
        ///     The path to be used as the Uri.
        /// </param>
        /// <param name="parameters">
        ///     The key/value pairs that will be used to build up the query string.
        /// </param>
        /// <returns>
        ///     A <see cref="Task" /> of type <paramref name="TResponse" /> representing the deserialized HTTP response.
        /// </returns>
        /// <remarks>
        ///     If any of the key/value pairs are null, they will be filtered out of the query string anyway.
        /// </remarks>
        public Task<TResponse> GetAsync<TResponse>(string path, params KeyValuePair<string, string>[] parameters)
        {
            return GetAsync<TResponse>(RequestSettings, path, parameters);
        }

        /// <summary>
        ///     Sends a typed request as an asynchronous operation to the specified <paramref name="path" />.
        /// </summary>
        /// <typeparam name="TResponse">
        ///     The response type.
        /// </typeparam>
        /// <param name="settings">The request settings.</param>
        /// <param name="path">
        ///     The path to be used as the Uri.
        /// </param>
        /// <param name="parameters">
        ///     The key/value pairs that will be used to build up the query string.
        /// </param>
        /// <returns>
        ///     A <see cref="Task" /> of type <paramref name="TResponse" /> representing the deserialized HTTP response.
        /// </returns>
        /// <remarks>
        ///     If any of the key/value pairs are null, they will be filtered out of the query string anyway.
        /// </remarks>
        public Task<TResponse> GetAsync<TResponse>(RequestSettings settings, string path, params KeyValuePair<string, string>[] parameters)
        {
            return GetAsync<TResponse>(CancellationToken.None, settings, path, parameters);
        }

        /// <summary>
        ///     Sends a typed request as an asynchronous operation to the specified <paramref name="path" />.
        /// </summary>
        /// <typeparam name="TResponse">
        ///     The response type.
        /// </typeparam>
        /// <param name="cancellationToken">
        ///     The cancellation token.
        /// </param>
        /// <param name="path">
        ///     The path to be used as the Uri.
        /// </param>
        /// <param name="parameters">
        ///     The key/value pairs that will be used to build up the query string.
        /// </param>
        /// <returns>
        ///     A <see cref="Task" /> of type <paramref name="TResponse" /> representing the deserialized HTTP response.
        /// </returns>
        /// <remarks>
        ///     If any of the key/value pairs are null, they will be filtered out of the query string anyway.
        /// </remarks>
        public Task<TResponse> GetAsync<TResponse>(CancellationToken cancellationToken, string path, params KeyValuePair<string, string>[] parameters)
        {
            return GetAsync<TResponse>(cancellationToken, RequestSettings, path, parameters);
        }

        /// <summary>
        ///     Sends a typed request as an asynchronous operation to the specified <paramref name="path" />.
        /// </summary>
        /// <typeparam name="TResponse">
        ///     The response type.
        /// </typeparam>
        /// <param name="cancellationToken">
        ///     The cancellation token.
        /// </param>
        /// <param name="settings">The request settings.</param>
        /// <param name="path">
        ///     The path to be used as the Uri.
        /// </param>
        /// <param name="parameters">
        ///     The key/value pairs that will be used to build up the query string.
        /// </param>
        /// <returns>
        ///     A <see cref="Task" /> of type <paramref name="TResponse" /> representing the deserialized HTTP response.
        /// </returns>
        /// <remarks>
        ///     If any of the key/value pairs are null, they will be filtered out of the query string anyway.
        /// </remarks>
        public Task<TResponse> GetAsync<TResponse>(CancellationToken cancellationToken, RequestSettings settings, string path, params KeyValuePair<string, string>[] parameters)
        {
            Task<HttpResponseMessage> Function()
            {
                return RawGetAsync(cancellationToken, settings, path, parameters);
            }

            // Settings are passed through per call. SendAsync throws on a non-success status and
            // deserializes the body.
            return SendAsync<TResponse>(Function, cancellationToken);
        }

        /// <summary>
        ///     Sends a memento request as an asynchronous operation to the specified <paramref name="path" />.
        /// </summary>
        /// <typeparam name="TResponse">The response type.</typeparam>
        /// <param name="path">The path to be used as the Uri.</param>
        /// <param name="contentFunc">
        ///     The function used to build the HTTP content to be sent.
        /// </param>
        /// <param name="parameters">The key/value pairs that will be used to build up the query string.</param>
        /// <returns>A <see cref="Task" /> of type <typeparamref name="TResponse" /> representing the deserialized HTTP response.</returns>
        /// <remarks>If any of the key/value pairs are null, they will be filtered out of the query string anyway.</remarks>
        public Task<TResponse> PostAsync<TResponse>(string path, Func<HttpContent> contentFunc, params KeyValuePair<string, string>[] parameters)
        {
            return PostAsync<TResponse>(RequestSettings, path, contentFunc, parameters);
        }

        /// <summary>
        ///     Sends a memento request as an asynchronous operation to the specified <paramref name="path" />.
        /// </summary>
        /// <typeparam name="TResponse">The response type.</typeparam>
        /// <param name="settings">The request settings.</param>
        /// <param name="path">The path to be used as the Uri.</param>
        /// <param name="contentFunc">
        ///     The function used to build the HTTP content to be sent.
        /// </param>
        /// <param name="parameters">The key/value pairs that will be used to build up the query string.</param>
        /// <returns>A <see cref="Task" /> of type <typeparamref name="TResponse" /> representing the deserialized HTTP response.</returns>
        /// <remarks>If any of the key/value pairs are null, they will be filtered out of the query string anyway.</remarks>
        public Task<TResponse> PostAsync<TResponse>(RequestSettings settings, string path, Func<HttpContent> contentFunc, params KeyValuePair<string, string>[] parameters)
        {
            return PostAsync<TResponse>(CancellationToken.None, settings, path, contentFunc, parameters);
        }

        /// <summary>
        ///     Sends a memento request as an asynchronous operation to the specified <paramref name="path" />.
        /// </summary>
        /// <typeparam name="TResponse">The response type.</typeparam>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="path">The path to be used as the Uri.</param>
        /// <param name="contentFunc">
        ///     The function used to build the HTTP content to be sent.
        /// </param>
        /// <param name="parameters">The key/value pairs that will be used to build up the query string.</param>
        /// <returns>A <see cref="Task" /> of type <typeparamref name="TResponse" /> representing the deserialized HTTP response.</returns>
        /// <remarks>If any of the key/value pairs are null, they will be filtered out of the query string anyway.</remarks>
        public Task<TResponse> PostAsync<TResponse>(CancellationToken cancellationToken, string path, Func<HttpContent> contentFunc, params KeyValuePair<string, string>[] parameters)
        {
            return PostAsync<TResponse>(cancellationToken, RequestSettings, path, contentFunc, parameters);
        }

        /// <summary>
        ///     Sends a memento request as an asynchronous operation to the specified <paramref name="path" />.
        /// </summary>
        /// <typeparam name="TResponse">The response type.</typeparam>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="settings">The request settings.</param>
        /// <param name="path">The path to be used as the Uri.</param>
        /// <param name="contentFunc">
        ///     The function used to build the HTTP content to be sent.
        /// </param>
        /// <param name="parameters">
        ///     The key/value pairs that will be used to build up the query string.
        /// </param>
        /// <returns>A <see cref="Task" /> of type <typeparamref name="TResponse" /> representing the deserialized HTTP response.</returns>
        /// <remarks>If any of the key/value pairs are null, they will be filtered out of the query string anyway.</remarks>
        public Task<TResponse> PostAsync<TResponse>(CancellationToken cancellationToken, RequestSettings settings, string path, Func<HttpContent> contentFunc, params KeyValuePair<string, string>[] parameters)
        {
            Task<HttpResponseMessage> Function()
            {
                return RawPostAsync(cancellationToken, settings, path, contentFunc, parameters);
            }

            return SendAsync<TResponse>(Function, cancellationToken);
        }

        /// <summary>
        ///     Sends a typed request as an asynchronous operation to the specified <paramref name="path" />.
        /// </summary>
        /// <typeparam name="TRequest">
        ///     The request type.
        /// </typeparam>
        /// <typeparam name="TResponse">
        ///     The response type.
        /// </typeparam>
        /// <param name="path">
        ///     The path to be used as the Uri.
        /// </param>
        /// <param name="request">
        ///     The request to be serialized.
        /// </param>
        /// <param name="parameters">
        ///     The key/value pairs that will be used to build up the query string.
        /// </param>
        /// <returns>
        ///     A <see cref="Task" /> of type <paramref name="TResponse" /> representing the deserialized HTTP response.
        /// </returns>
        /// <remarks>
        ///     If any of the key/value pairs are null, they will be filtered out of the query string anyway.
        /// </remarks>
        public Task<TResponse> PostJsonAsync<TRequest, TResponse>(string path, TRequest request, params KeyValuePair<string, string>[] parameters)
        {
            return PostJsonAsync<TRequest, TResponse>(RequestSettings, path, request, parameters);
        }

        /// <summary>
        ///     Sends a typed request as an asynchronous operation to the specified <paramref name="path" />.
        /// </summary>
        /// <typeparam name="TRequest">
        ///     The request type.
        /// </typeparam>
        /// <typeparam name="TResponse">
        ///     The response type.
        /// </typeparam>
        /// <param name="settings">The request settings.</param>
        /// <param name="path">
        ///     The path to be used as the Uri.
        /// </param>
        /// <param name="request">
        ///     The request to be serialized.
        /// </param>
        /// <param name="parameters">
        ///     The key/value pairs that will be used to build up the query string.
        /// </param>
        /// <returns>
        ///     A <see cref="Task" /> of type <paramref name="TResponse" /> representing the deserialized HTTP response.
        /// </returns>
        /// <remarks>
        ///     If any of the key/value pairs are null, they will be filtered out of the query string anyway.
        /// </remarks>
        public Task<TResponse> PostJsonAsync<TRequest, TResponse>(RequestSettings settings, string path, TRequest request, params KeyValuePair<string, string>[] parameters)
        {
            return PostJsonAsync<TRequest, TResponse>(CancellationToken.None, settings, path, request, parameters);
        }

        /// <summary>
        ///     Sends a typed request as an asynchronous operation to the specified <paramref name="path" />.
        /// </summary>
        /// <typeparam name="TRequest">
        ///     The request type.
        /// </typeparam>
        /// <typeparam name="TResponse">
        ///     The response type.
        /// </typeparam>
        /// <param name="cancellationToken">
        ///     The cancellation token.
        /// </param>
        /// <param name="path">
        ///     The path to be used as the Uri.
        /// </param>
        /// <param name="request">
        ///     The request to be serialized.
        /// </param>
        /// <param name="parameters">
        ///     The key/value pairs that will be used to build up the query string.
        /// </param>
        /// <returns>
        ///     A <see cref="Task" /> of type <paramref name="TResponse" /> representing the deserialized HTTP response.
        /// </returns>
        /// <remarks>
        ///     If any of the key/value pairs are null, they will be filtered out of the query string anyway.
        /// </remarks>
        public Task<TResponse> PostJsonAsync<TRequest, TResponse>(CancellationToken cancellationToken, string path, TRequest request, params KeyValuePair<string, string>[] parameters)
        {
            return PostJsonAsync<TRequest, TResponse>(cancellationToken, RequestSettings, path, request, parameters);
        }

        /// <summary>
        ///     Sends a typed request as an asynchronous operation to the specified <paramref name="path" />.
        /// </summary>
        /// <typeparam name="TRequest">
        ///     The request type.
        /// </typeparam>
        /// <typeparam name="TResponse">
        ///     The response type.
        /// </typeparam>
        /// <param name="cancellationToken">
        ///     The cancellation token.
        /// </param>
        /// <param name="settings">The request settings.</param>
        /// <param name="path">
        ///     The path to be used as the Uri.
        /// </param>
        /// <param name="request">
        ///     The request to be serialized.
        /// </param>
        /// <param name="parameters">
        ///     The key/value pairs that will be used to build up the query string.
        /// </param>
        /// <returns>
        ///     A <see cref="Task" /> of type <paramref name="TResponse" /> representing the deserialized HTTP response.
        /// </returns>
        /// <remarks>
        ///     If any of the key/value pairs are null, they will be filtered out of the query string anyway.
        /// </remarks>
        public Task<TResponse> PostJsonAsync<TRequest, TResponse>(CancellationToken cancellationToken, RequestSettings settings, string path, TRequest request, params KeyValuePair<string, string>[] parameters)
        {
            Task<HttpResponseMessage> Function()
            {
                return RawPostJsonAsync(cancellationToken, settings, path, request, parameters);
            }

            return SendAsync<TResponse>(Function, cancellationToken);
        }

        /// <summary>
        ///     Sends a typed request as an asynchronous operation to the specified <paramref name="path" />.
        /// </summary>
        /// <typeparam name="TResponse">The response type.</typeparam>
        /// <param name="path">
        ///     The path to be used as the Uri.
        /// </param>
        /// <param name="contentFunc">The function used to build the HTTP content to be sent.</param>
        /// <param name="parameters">
        ///     The key/value pairs that will be used to build up the query string.
        /// </param>
        /// <returns>
        ///     A <see cref="Task" /> of type <paramref name="TResponse" /> representing the deserialized HTTP response.
        /// </returns>
        /// <remarks>
        ///     If any of the key/value pairs are null, they will be filtered out of the query string anyway.
        /// </remarks>
        public Task<TResponse> PutAsync<TResponse>(string path, Func<HttpContent> contentFunc, params KeyValuePair<string, string>[] parameters)
        {
            return PutAsync<TResponse>(RequestSettings, path, contentFunc, parameters);
        }

        /// <summary>
        ///     Sends a typed request as an asynchronous operation to the specified <paramref name="path" />.
        /// </summary>
        /// <typeparam name="TResponse">The response type.</typeparam>
        /// <param name="settings">The request settings.</param>
        /// <param name="path">
        ///     The path to be used as the Uri.
        /// </param>
        /// <param name="contentFunc">The function used to build the HTTP content to be sent.</param>
        /// <param name="parameters">
        ///     The key/value pairs that will be used to build up the query string.
        /// </param>
        /// <returns>
        ///     A <see cref="Task" /> of type <paramref name="TResponse" /> representing the deserialized HTTP response.
        /// </returns>
        /// <remarks>
        ///     If any of the key/value pairs are null, they will be filtered out of the query string anyway.
        /// </remarks>
        public Task<TResponse> PutAsync<TResponse>(RequestSettings settings, string path, Func<HttpContent> contentFunc, params KeyValuePair<string, string>[] parameters)
        {
            return PutAsync<TResponse>(CancellationToken.None, settings, path, contentFunc, parameters);
        }

        /// <summary>
        ///     Sends a typed request as an asynchronous operation to the specified <paramref name="path" />.
        /// </summary>
        /// <typeparam name="TResponse">The response type.</typeparam>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="path">
        ///     The path to be used as the Uri.
        /// </param>
        /// <param name="contentFunc">The function used to build the HTTP content to be sent.</param>
        /// <param name="parameters">
        ///     The key/value pairs that will be used to build up the query string.
        /// </param>
        /// <returns>
        ///     A <see cref="Task" /> of type <paramref name="TResponse" /> representing the deserialized HTTP response.
        /// </returns>
        /// <remarks>
        ///     If any of the key/value pairs are null, they will be filtered out of the query string anyway.
        /// </remarks>
        public Task<TResponse> PutAsync<TResponse>(CancellationToken cancellationToken, string path, Func<HttpContent> contentFunc, params KeyValuePair<string, string>[] parameters)
        {
            return PutAsync<TResponse>(cancellationToken, RequestSettings, path, contentFunc, parameters);
        }

        /// <summary>
        ///     Sends a typed request as an asynchronous operation to the specified <paramref name="path" />.
        /// </summary>
        /// <typeparam name="TResponse">The response type.</typeparam>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="settings">The request settings.</param>
        /// <param name="path">
        ///     The path to be used as the Uri.
        /// </param>
        /// <param name="contentFunc">The function used to build the HTTP content to be sent.</param>
        /// <param name="parameters">
        ///     The key/value pairs that will be used to build up the query string.
        /// </param>
        /// <returns>
        ///     A <see cref="Task" /> of type <paramref name="TResponse" /> representing the deserialized HTTP response.
        /// </returns>
        /// <remarks>
        ///     If any of the key/value pairs are null, they will be filtered out of the query string anyway.
        /// </remarks>
        public Task<TResponse> PutAsync<TResponse>(CancellationToken cancellationToken, RequestSettings settings, string path, Func<HttpContent> contentFunc, params KeyValuePair<string, string>[] parameters)
        {
            Task<HttpResponseMessage> Function()
            {
                return RawPutAsync(cancellationToken, settings, path, contentFunc, parameters);
            }

            return SendAsync<TResponse>(Function, cancellationToken);
        }

        /// <summary>
        ///     Sends a typed request as an asynchronous operation to the specified <paramref name="path" />.
        /// </summary>
        /// <typeparam name="TRequest">
        ///     The request type.
        /// </typeparam>
        /// <typeparam name="TResponse">
        ///     The response type.
        /// </typeparam>
        /// <param name="path">
        ///     The path to be used as the Uri.
        /// </param>
        /// <param name="request">
        ///     The request to be serialized.
        /// </param>
        /// <param name="parameters">
        ///     The key/value pairs that will be used to build up the query string.
        /// </param>
        /// <returns>
        ///     A <see cref="Task" /> of type <paramref name="TResponse" /> representing the deserialized HTTP response.
        /// </returns>
        /// <remarks>
        ///     If any of the key/value pairs are null, they will be filtered out of the query string anyway.
        /// </remarks>
        public Task<TResponse> PutJsonAsync<TRequest, TResponse>(string path, TRequest request, params KeyValuePair<string, string>[] parameters)
        {
            return PutJsonAsync<TRequest, TResponse>(RequestSettings, path, request, parameters);
        }

        /// <summary>
        ///     Sends a typed request as an asynchronous operation to the specified <paramref name="path" />.
        /// </summary>
        /// <typeparam name="TRequest">
        ///     The request type.
        /// </typeparam>
        /// <typeparam name="TResponse">
        ///     The response type.
        /// </typeparam>
        /// <param name="settings">The request settings.</param>
        /// <param name="path">
        ///     The path to be used as the Uri.
        /// </param>
        /// <param name="request">
        ///     The request to be serialized.
        /// </param>
        /// <param name="parameters">
        ///     The key/value pairs that will be used to build up the query string.
        /// </param>
        /// <returns>
        ///     A <see cref="Task" /> of type <paramref name="TResponse" /> representing the deserialized HTTP response.
        /// </returns>
        /// <remarks>
        ///     If any of the key/value pairs are null, they will be filtered out of the query string anyway.
        /// </remarks>
        public Task<TResponse> PutJsonAsync<TRequest, TResponse>(RequestSettings settings, string path, TRequest request, params KeyValuePair<string, string>[] parameters)
        {
            return PutJsonAsync<TRequest, TResponse>(CancellationToken.None, settings, path, request, parameters);
        }

        /// <summary>
        ///     Sends a typed request as an asynchronous operation to the specified <paramref name="path" />.
        /// </summary>
        /// <typeparam name="TRequest">
        ///     The request type.
        /// </typeparam>
        /// <typeparam name="TResponse">
        ///     The response type.
        /// </typeparam>
        /// <param name="cancellationToken">
        ///     The cancellation token.
        /// </param>
        /// <param name="path">
        ///     The path to be used as the Uri.
        /// </param>
        /// <param name="request">
        ///     The request to be serialized.
        /// </param>
        /// <param name="parameters">
        ///     The key/value pairs that will be used to build up the query string.
        /// </param>
        /// <returns>
        ///     A <see cref="Task" /> of type <paramref name="TResponse" /> representing the deserialized HTTP response.
        /// </returns>
        /// <remarks>
        ///     If any of the key/value pairs are null, they will be filtered out of the query string anyway.
        /// </remarks>
        public Task<TResponse> PutJsonAsync<TRequest, TResponse>(CancellationToken cancellationToken, string path, TRequest request, params KeyValuePair<string, string>[] parameters)
        {
            return PutJsonAsync<TRequest, TResponse>(cancellationToken, RequestSettings, path, request, parameters);
        }

        /// <summary>
        ///     Sends a typed request as an asynchronous operation to the specified <paramref name="path" />.
        /// </summary>
        /// <typeparam name="TRequest">
        ///     The request type.
        /// </typeparam>
        /// <typeparam name="TResponse">
        ///     The response type.
        /// </typeparam>
        /// <param name="cancellationToken">
        ///     The cancellation token.
        /// </param>
        /// <param name="settings">The request settings.</param>
        /// <param name="path">
        ///     The path to be used as the Uri.
        /// </param>
        /// <param name="request">
        ///     The request to be serialized.
        /// </param>
        /// <param name="parameters">
        ///     The key/value pairs that will be used to build up the query string.
        /// </param>
        /// <returns>
        ///     A <see cref="Task" /> of type <paramref name="TResponse" /> representing the deserialized HTTP response.
        /// </returns>
        /// <remarks>
        ///     If any of the key/value pairs are null, they will be filtered out of the query string anyway.
        /// </remarks>
        public Task<TResponse> PutJsonAsync<TRequest, TResponse>(CancellationToken cancellationToken, RequestSettings settings, string path, TRequest request, params KeyValuePair<string, string>[] parameters)
        {
            Task<HttpResponseMessage> Function()
            {
                return RawPutJsonAsync(cancellationToken, settings, path, request, parameters);
            }

            return SendAsync<TResponse>(Function, cancellationToken);
        }

        /// <summary>
        ///     Sends a typed request as an asynchronous operation to the specified <paramref name="path" />.
        /// </summary>
        /// <typeparam name="TResponse">
        ///     The response type.
        /// </typeparam>
        /// <param name="path">
        ///     The path to be used as the Uri.
        /// </param>
        /// <param name="parameters">
        ///     The key/value pairs that will be used to build up the query string.
        /// </param>
        /// <returns>
        ///     A <see cref="Task" /> of type <paramref name="TResponse" /> representing the deserialized HTTP response.
        /// </returns>
        /// <remarks>
        ///     If any of the key/value pairs are null, they will be filtered out of the query string anyway.
        /// </remarks>
        public Task<TResponse> DeleteAsync<TResponse>(string path, params KeyValuePair<string, string>[] parameters)
        {
            return DeleteAsync<TResponse>(RequestSettings, path, parameters);
        }

        /// <summary>
        ///     Sends a typed request as an asynchronous operation to the specified <paramref name="path" />.
        /// </summary>
        /// <typeparam name="TResponse">
        ///     The response type.
        /// </typeparam>
        /// <param name="settings">The request settings.</param>
        /// <param name="path">
        ///     The path to be used as the Uri.
        /// </param>
        /// <param name="parameters">
        ///     The key/value pairs that will be used to build up the query string.
        /// </param>
        /// <returns>
        ///     A <see cref="Task" /> of type <paramref name="TResponse" /> representing the deserialized HTTP response.
        /// </returns>
        /// <remarks>
        ///     If any of the key/value pairs are null, they will be filtered out of the query string anyway.
        /// </remarks>
        public Task<TResponse> DeleteAsync<TResponse>(RequestSettings settings, string path, params KeyValuePair<string, string>[] parameters)
        {
            return DeleteAsync<TResponse>(CancellationToken.None, settings, path, parameters);
        }

        /// <summary>
        ///     Sends a typed request as an asynchronous operation to the specified <paramref name="path" />.
        /// </summary>
        /// <typeparam name="TResponse">
        ///     The response type.
        /// </typeparam>
        /// <param name="cancellationToken">
        ///     The cancellation token.
        /// </param>
        /// <param name="path">
        ///     The path to be used as the Uri.
        /// </param>
        /// <param name="parameters">
        ///     The key/value pairs that will be used to build up the query string.
        /// </param>
        /// <returns>
        ///     A <see cref="Task" /> of type <paramref name="TResponse" /> representing the deserialized HTTP response.
        /// </returns>
        /// <remarks>
        ///     If any of the key/value pairs are null, they will be filtered out of the query string anyway.
        /// </remarks>
        public Task<TResponse> DeleteAsync<TResponse>(CancellationToken cancellationToken, string path, params KeyValuePair<string, string>[] parameters)
        {
            return DeleteAsync<TResponse>(cancellationToken, RequestSettings, path, parameters);
        }

        /// <summary>
        ///     Sends a typed request as an asynchronous operation to the specified <paramref name="path" />.
        /// </summary>
        /// <typeparam name="TResponse">
        ///     The response type.
        /// </typeparam>
        /// <param name="cancellationToken">
        ///     The cancellation token.
        /// </param>
        /// <param name="settings">The request settings.</param>
        /// <param name="path">
        ///     The path to be used as the Uri.
        /// </param>
        /// <param name="parameters">
        ///     The key/value pairs that will be used to build up the query string.
        /// </param>
        /// <returns>
        ///     A <see cref="Task" /> of type <paramref name="TResponse" /> representing the deserialized HTTP response.
        /// </returns>
        /// <remarks>
        ///     If any of the key/value pairs are null, they will be filtered out of the query string anyway.
        /// </remarks>
        public Task<TResponse> DeleteAsync<TResponse>(CancellationToken cancellationToken, RequestSettings settings, string path, params KeyValuePair<string, string>[] parameters)
        {
            Task<HttpResponseMessage> Function()
            {
                return RawDeleteAsync(cancellationToken, settings, path, parameters);
            }

            return SendAsync<TResponse>(Function, cancellationToken);
        }

        /// <summary>
        /// Sends a typed request as an asynchronous operation.
        /// </summary>
        /// <typeparam name="TResponse">The response type.</typeparam>
        /// <param name="sendFunc">The asynchronous operation used to obtain a response.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A <see cref="Task" /> of type <typeparamref name="TResponse" /> representing the deserialized HTTP response.</returns>
        protected async Task<TResponse> SendAsync<TResponse>(Func<Task<HttpResponseMessage>> sendFunc, CancellationToken? cancellationToken = default(CancellationToken?))
        {
            // The response is disposed when this method returns, so its content must be fully read
            // inside the using.
            using (HttpResponseMessage response = await sendFunc.Invoke().ConfigureAwait(continueOnCapturedContext: false))
            {
                // Any non-2xx status throws before content is read. That includes the 503 "Max
                // Redirects Reached" from the redirect handler and any 3xx the handler does not
                // follow. A 205 still present after the last retry is 2xx and is read as a
                // success.
                if (!response.IsSuccessStatusCode)
                {
                    throw new HttpResponseException(response);
                }

                // HACK: a Boolean response without content is answered with the value of IsSuccessStatusCode
                if (typeof(TResponse) == typeof(Boolean) && (response.Content.Headers.ContentLength ?? -1) <= 0)
                {
                    // ContentLength null is treated as -1, so a body of unknown length also takes
                    // this path. Failure statuses have already thrown, so the value returned here
                    // is always true.
                    return (TResponse)(Object)response.IsSuccessStatusCode;
                }

                // A null token is read as CancellationToken.None.
                return await ReadContentAsync<TResponse>(response, cancellationToken ?? CancellationToken.None).ConfigureAwait(continueOnCapturedContext: false);
            }
        }

        /// <summary>
        /// Sends a typed request as an asynchronous operation
        /// </summary>
        /// <typeparam name="TResponse">The response type.</typeparam>
        /// <param name="response">The asynchronous operation used to obtain a response.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A <see cref="Task" /> of type <typeparamref name="TResponse" /> representing the deserialized HTTP response.</returns>
        protected virtual async Task<TResponse> ReadContentAsync<TResponse>(HttpResponseMessage response, CancellationToken cancellationToken)
        {
            if (typeof(TResponse).Equals(typeof(String)))
            {
                // String responses are returned as the raw body without JSON parsing, so a JSON
                // string body keeps its quote characters.
                return (TResponse)(Object)(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
            }
            else
            {
                if (FormatterType == MediaFormatterType.Json)
                {
                    // JSON reads use the shared static formatter, not MediaTypeFormatter.
                    return await response.Content.ReadAsAsync<TResponse>(JsonMediaTypeFormatter, cancellationToken).ConfigureAwait(false);
                }

                // Other modes read with the library's default formatters rather than
                // MediaTypeFormatter. ReadStreamContentAsync is the path that uses the stream
                // formatter.
                return await response.Content.ReadAsAsync<TResponse>(cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Sends a typed request as an asynchronous operation
        /// </summary>
        /// <param name="response">The asynchronous operation used to obtain a response.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A <see cref="Task" /> of type <string />.</returns>
        protected virtual async Task<string> ReadContentAsStringAsync(HttpResponseMessage response, CancellationToken cancellationToken)
        {
            if (response.Content != null)
            {
                return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
            else
            {
                // With no content object, the reason phrase from the status line is returned
                // instead of a body.
                return response.ReasonPhrase;
            }
        }

        /// <summary>
        /// Sends a typed request as an asynchronous operation
        /// </summary>
        /// <typeparam name="TResponse">The response type.</typeparam>
        /// <param name="response">The asynchronous operation used to obtain a response.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A <see cref="Task" /> of type <typeparamref name="TResponse" /> representing the deserialized HTTP response.</returns>
        protected virtual Task<TResponse> ReadStreamContentAsync<TResponse>(HttpResponseMessage response, CancellationToken cancellationToken) where TResponse : MediaStreamModel
        {
            if (FormatterType != MediaFormatterType.Stream)
            {
                // The method is not async, so this is thrown at call time. Only a client in Stream
                // mode can read stream models.
                throw new ArgumentException($"Invalid media type formatter {FormatterType}");
            }

            // Here the instance formatter is the StreamMediaFormatter created for Stream mode.
            return response.Content.ReadAsAsync<TResponse>(new List<MediaTypeFormatter> { MediaTypeFormatter }, cancellationToken);
        }

        /// <summary>
        ///     Throws the ArgumentNullException if the given argument is null.
        /// </summary>
        /// <typeparam name="T">
        ///     The type of the reference type argument to check.
        /// </typeparam>
        /// <param name="value">
        ///     The value to be validated.
        /// </param>
        /// <param name="paramName">
        ///     The name of the parameter being validated.
        /// </param>
        protected static void ThrowIfNull<T>(T value, string paramName) where T : class
        {
            if (value != null)
            {
                return;
            }

            throw new ArgumentNullException(paramName);
        }

        /// <summary>
        ///     Throws the ArgumentException if the given string argument is empty.
        /// </summary>
        /// <remarks>
        ///     Strings that consist only of whitespace are considered to be non-empty.
        /// </remarks>
        /// <param name="value">
        ///     The value to be validated.
        /// </param>
        /// <param name="paramName">
        ///     The name of the parameter being validated.
        /// </param>
        protected static void ThrowIfEmpty(string value, string paramName)
        {
            // value must not be null; ThrowIfNullOrEmpty checks for null first. Whitespace passes.
            if (value.Length != 0)
            {
                return;
            }

            throw new ArgumentException(paramName);
        }

        /// <summary>
        ///     Attempt to throw an argument exception if the value is null or empty.
        /// </summary>
        /// <param name="value">
        ///     The value to be validated.
        /// </param>
        /// <param name="paramName">
        ///     The name of the parameter being validated.
        /// </param>
        protected static void ThrowIfNullOrEmpty(string value, string paramName)
        {
            ThrowIfNull(value, paramName);
            // The null check must run first, since ThrowIfEmpty reads Length.
            ThrowIfEmpty(value, paramName);
        }

        /// <summary>
        ///     Throw an invalid argument exception if the provided condition is met.
        /// </summary>
        /// <remarks>
        ///     The condition is evaluated for truth. If true, the exception is thrown.
        /// </remarks>
        /// <param name="condition">
        ///     The condition used to determine validity.
        /// </param>
        /// <param name="paramName">
        ///     The name of the parameter being validated.
        /// </param>
        /// <param name="message">
        ///     The message to be attached to the exception.
        /// </param>
        protected static void ThrowIfInvalid(bool condition, string paramName, string message)
        {
            // This throws when condition is true, so callers pass the failure condition, not the
            // valid one.
            if (!condition)
            {
                return;
            }

            throw new ArgumentException(message, paramName);
        }

        /// <summary>
        /// A stateful request identifier maintained across attempts to complete a request.
        /// </summary>
        private sealed class RequestState
        {
            /// <summary>
            /// The key under which the state travels in HttpRequestMessage.Properties between
            /// BuildRequest and HttpRedirectHandler.
            /// </summary>
            internal const string PropertyName = "ServiceClient.RequestState";

            /// <summary>
            /// Rebuilds the original message, with its method and content, for each redirect hop.
            /// </summary>
            internal Func<HttpRequestMessage> RequestFactory { get; set; }

            internal RequestSettings RequestSettings { get; set; }

            /// <summary>
            /// One counter for a whole redirect chain, since every hop shares this object.
            /// </summary>
            internal int RedirectCount { get; set; }

            /// <summary>
            /// Set by the redirect handler and never cleared. While it is true, BuildRequest strips
            /// Authorization.
            /// </summary>
            internal bool RedirectedToOtherOrigin { get; set; }
        }

        /// <summary>
        /// An HTTP message handler that redirects the request to a specified URI instead of issuing the request.
        /// </summary>
        /// <seealso cref="System.Net.Http.DelegatingHandler" />
        private sealed class HttpRedirectHandler : DelegatingHandler
        {
            private readonly ServiceClient _serviceClient;

            /// <summary>
            /// Creates a new instance of the <see cref="HttpRedirectHandler"/> class around the specified inner handler.
            /// </summary>
            /// <param name="serviceClient">The owning service client.</param>
            /// <param name="innerHandler">The handler used to communicate with the remote service.</param>
            public HttpRedirectHandler(ServiceClient serviceClient, HttpMessageHandler innerHandler)
            {
                _serviceClient = serviceClient;
                // A DelegatingHandler must have an inner handler before its first send, so it is
                // set here.
                InnerHandler = innerHandler;
            }

            /// <summary>
            ///  Sends an HTTP request to the inner handler to send to the server as an asynchronous operation while observing redirection rules
            /// dictated by the server.
            /// </summary>
            /// <param name="request">The HTTP request message to send to the server.</param>
            /// <param name="cancellationToken">A cancellation token to cancel operation.</param>
            /// <returns>Returns <see cref="System.Threading.Tasks.Task&lt;TResult&gt;" />. The task object representing the asynchronous operation.</returns>
            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                HttpResponseMessage response = await base.SendAsync(request, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                // Only 302 Found with a Location header is followed. Any other 3xx status, or a
                // 302 without a Location, comes back to the caller unchanged.
                if (response != null && response.StatusCode == HttpStatusCode.Found && response.Headers.Location != null)
                {
                    // Every message sent through this client passed BuildRequest, which attached
                    // the state, so the cast finds it.
                    var state = (RequestState) request.Properties[RequestState.PropertyName];

                    // The limit comes from the settings stored with the first message, then the
                    // client's, then 0. With 0, the first 302 already gives the 503 below. With
                    // the default of 50, fifty hops are followed and the 51st consecutive 302 in
                    // one chain ends it.
                    var maxRedirectCount = state.RequestSettings.MaxRedirectCount.GetValueOrDefault(_serviceClient.RequestSettings.MaxRedirectCount.GetValueOrDefault(0));
                    if (state.RedirectCount >= maxRedirectCount)
                    {
                        // The synthetic 503 carries no body. Typed calls turn it into an
                        // HttpResponseException.
                        response.Dispose();
                        return new HttpResponseMessage(HttpStatusCode.ServiceUnavailable) { ReasonPhrase = "Max Redirects Reached" };
                    }

                    // The count is raised before the nested send, so that hop and later hops see
                    // the updated count through the shared state.
                    state.RedirectCount += 1;

                    Uri location = response.Headers.Location;
                    // Origins are compared by scheme, host and port, ignoring case, so a hop from
                    // http to https on the same host also counts as another origin. A relative
                    // Location is not marked. BuildRequest later joins it to the client's base
                    // address, not to the URI that answered.
                    if (location.IsAbsoluteUri
                        && request.RequestUri != null
                        && request.RequestUri.IsAbsoluteUri
                        && Uri.Compare(location, request.RequestUri, UriComponents.SchemeAndServer, UriFormat.SafeUnescaped, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        state.RedirectedToOtherOrigin = true;
                    }

                    // Each hop is a full RawSendAsync with its own retry loop under the stored
                    // settings. It is sent through this same client and so passes through this
                    // handler again. Its result replaces the 302 for the outer caller.
                    response.Dispose();
                    return await _serviceClient.RawSendAsync(() =>
                    {
                        // The original factory is reused, so the method and body of the first
                        // request are repeated on every hop; a POST stays a POST with its body
                        // rebuilt.
                        var message = state.RequestFactory();
                        // Location is used absolute or relative as sent; relative ones are joined
                        // in BuildRequest.
                        message.RequestUri = location;
                        // The state must be attached before BuildRequest runs, so that it is
                        // reused rather than replaced with a fresh one.
                        message.Properties[RequestState.PropertyName] = state;
                        return message;
                    }, state.RequestSettings, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                }

                return response;
            }
        }

        /// <summary>
        /// Media Type Formmater Enum choice
        /// </summary>
        public enum MediaFormatterType
        {
            /// <summary>
            /// Standard JSON media type formatter
            /// </summary>
            Json = 0,
            /// <summary>
            /// Stream media type formatter used to avoid buffering large streams into memory
            /// </summary>
            Stream
        }
    }
}
