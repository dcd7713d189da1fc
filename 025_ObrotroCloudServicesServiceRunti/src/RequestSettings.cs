using Obrotro.CloudServices;
using System;
using System.Collections.Generic;
using System.Net.Http.Headers;

namespace Obrotro.CloudServices.ServiceRuntime.ApiClient
{
    /// <summary>
    /// An optional set of settings that accompanies requests, providing more control over how
    /// they are made.
    /// Values in this object action on a request level, that is, applying to all serialized content
    /// handled by that request, irrespective of the settings present for the ApiClientBase instance.
    /// </summary>
    public struct RequestSettings
    {
        /// <summary>
        /// When set, this provides the bearer token with which to authenticate on each request.
        /// (<see cref="ApiClientBase.IdentityProvider"/> when set will override this value.)
        /// </summary>
        public Optional<string> BearerToken { get; set; }

        /// <summary>
        /// When set, this provides the service key with which to authenticate on each request.
        /// (<see cref="ApiClientBase.IdentityProvider"/> when set will override this value.)
        /// </summary>
        public Optional<string> ServiceKey { get; set; }

        /// <summary>
        /// When set, this provides the service key parameters with which to authenticate on each request.
        /// (<see cref="ApiClientBase.IdentityProvider"/> when set will override this value.)
        /// </summary>
        public Optional<ServiceKeyParameters> ServiceKeyParameters { get; set; }

        /// <summary>
        /// When set, this overrides the configured maximum number of retry attempts.
        /// </summary>
        public Optional<int> MaxRetryCount { get; set; }

        /// <summary>
        /// When set, this overrides the configured default to determine how long to sleep between retry attempts.
        /// </summary>
        public Optional<int> RetryInterval { get; set; }

        /// <summary>
        /// When set, this overrides the configured maximum number of redirects to follow before a request is considered failed.
        /// </summary>
        public Optional<int> MaxRedirectCount { get; set; }

        /// <summary>
        /// When set, add these additional headers (e.g. from an incoming request) on the outgoing request
        /// </summary>
        public Optional<HttpHeaders> IncomingHeaders { get; set; }

        /// <summary>
        /// When set, add these collection of request headers name and values on the outgoing request
        /// </summary>
        public Optional<IEnumerable<KeyValuePair<string, string>>> Headers { get; set; }

        /// <summary>
        /// The per-request timeout.
        /// If not set, the client's timeout is used.
        /// When present, it shortens or extends the duration of that timeout.
        /// </summary>
        public Optional<TimeSpan> Timeout { get; set; }

        /// <summary>
        /// Default instance.
        /// </summary>
        public static readonly RequestSettings Empty = default(RequestSettings);
    }
}
