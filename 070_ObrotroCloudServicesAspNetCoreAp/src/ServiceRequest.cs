namespace Obrotro.CloudServices.AspNetCore.ApiClient
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Net.Http;
    using System.Net.Http.Json;
    using System.Text;
    using System.Text.Json;
    using Polly;

    /// <summary>
    /// One request for <see cref="ServiceClient{TClient}"/>: method, URI (relative to the client's
    /// base address, or absolute), headers, an optional retry policy and an optional JSON body.
    /// </summary>
    public interface IServiceRequest
    {
        HttpMethod Method { get; }

        Uri Uri { get; }

        IReadOnlyDictionary<string, string> Headers { get; }

        IAsyncPolicy<HttpResponseMessage> Policy { get; }
    }

    /// <summary>
    /// Builds an <see cref="IServiceRequest"/>. Each call changes the builder and returns it, so a
    /// builder may also be sent as it is.
    /// </summary>
    public interface IServiceRequestBuilder : IServiceRequest
    {
        /// <summary>Adds a query parameter; the value is escaped, and null is sent as an empty value.</summary>
        IServiceRequestBuilder WithQuery<T>(string name, T value);

        /// <summary>Adds a query parameter only when the value is neither null nor empty.</summary>
        IServiceRequestBuilder WithQueryIfNotNullOrEmpty(string name, string value);

        IServiceRequestBuilder WithHeader(string name, string value);

        IServiceRequestBuilder WithBodyAsJson<T>(T body);

        IServiceRequestBuilder WithPolicy(IAsyncPolicy<HttpResponseMessage> policy);

        IServiceRequest Build();
    }

    public sealed class ServiceRequest : IServiceRequestBuilder
    {
        /// <summary>
        /// The JSON settings of request bodies and responses: camel-case names, case-insensitive
        /// reading, numbers read from strings too.
        /// </summary>
        public static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions(JsonSerializerDefaults.Web);

        private readonly string _path;
        private readonly StringBuilder _query = new StringBuilder();
        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private object _body;
        private bool _hasBody;

        private ServiceRequest(HttpMethod method, string path)
        {
            Method = method;
            _path = path ?? throw new ArgumentNullException(nameof(path));
        }

        public static IServiceRequestBuilder Get(string path) => new ServiceRequest(HttpMethod.Get, path);

        public static IServiceRequestBuilder Post(string path) => new ServiceRequest(HttpMethod.Post, path);

        public static IServiceRequestBuilder Put(string path) => new ServiceRequest(HttpMethod.Put, path);

        public static IServiceRequestBuilder Delete(string path) => new ServiceRequest(HttpMethod.Delete, path);

        public HttpMethod Method { get; }

        public Uri Uri
        {
            get
            {
                var separator = _path.Contains('?') ? "&" : "?";
                var text = _query.Length == 0 ? _path : _path + separator + _query.ToString(1, _query.Length - 1);
                return new Uri(text, UriKind.RelativeOrAbsolute);
            }
        }

        public IReadOnlyDictionary<string, string> Headers => _headers;

        public IAsyncPolicy<HttpResponseMessage> Policy { get; private set; }

        public IServiceRequestBuilder WithQuery<T>(string name, T value)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException($"'{nameof(name)}' cannot be null or empty.", nameof(name));
            }

            string text = value switch
            {
                null => string.Empty,
                bool b => b ? "true" : "false",
                IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
                _ => value.ToString()
            };

            _query.Append('&').Append(Uri.EscapeDataString(name)).Append('=').Append(Uri.EscapeDataString(text));
            return this;
        }

        public IServiceRequestBuilder WithQueryIfNotNullOrEmpty(string name, string value)
        {
            return string.IsNullOrEmpty(value) ? this : WithQuery(name, value);
        }

        public IServiceRequestBuilder WithHeader(string name, string value)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException($"'{nameof(name)}' cannot be null or empty.", nameof(name));
            }

            _headers[name] = value;
            return this;
        }

        public IServiceRequestBuilder WithBodyAsJson<T>(T body)
        {
            _body = body;
            _hasBody = true;
            return this;
        }

        public IServiceRequestBuilder WithPolicy(IAsyncPolicy<HttpResponseMessage> policy)
        {
            Policy = policy ?? throw new ArgumentNullException(nameof(policy));
            return this;
        }

        public IServiceRequest Build() => this;

        /// <summary>
        /// A new content per call, since a request message is built anew for every attempt.
        /// </summary>
        internal HttpContent CreateContent()
        {
            return _hasBody ? JsonContent.Create(_body, _body?.GetType() ?? typeof(object), options: JsonOptions) : null;
        }

        public override string ToString() => $"{Method} {Uri}";
    }
}
