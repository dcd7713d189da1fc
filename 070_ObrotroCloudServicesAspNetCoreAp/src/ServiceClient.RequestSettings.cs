namespace Obrotro.CloudServices.AspNetCore.ApiClient
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using Microsoft.Extensions.Primitives;
    using Obrotro.CloudServices.ServiceRuntime.ApiClient;

    public abstract partial class ServiceClient<TClient>
    {
        private readonly bool _ownsClient;

        /// <summary>
        /// The form the client factories call: the client gets an HttpClient of its own over
        /// <paramref name="handler"/> (or over a new handler) and takes from
        /// <paramref name="settings"/> the bearer token, the service key or the parameters to sign
        /// one, the headers, the retry count and the timeout.
        /// </summary>
        protected ServiceClient(Uri serviceUri, RequestSettings settings, HttpMessageHandler handler = null, bool disposeHandler = true)
            : this(new HttpClient(handler ?? CreateHandler(), handler == null || disposeHandler)
            {
                BaseAddress = serviceUri ?? throw new ArgumentNullException(nameof(serviceUri))
            })
        {
            _ownsClient = true;

            var bearerToken = settings.BearerToken.GetValueOrDefault(null);
            if (!string.IsNullOrEmpty(bearerToken))
            {
                WithBearerToken(bearerToken);
            }

            var serviceKey = settings.ServiceKey.GetValueOrDefault(null);
            if (!string.IsNullOrEmpty(serviceKey))
            {
                WithServiceKey(serviceKey);
            }

            var keyParameters = settings.ServiceKeyParameters.GetValueOrDefault(ServiceKeyParameters.Empty);
            var signingKey = keyParameters.SigningKey.GetValueOrDefault(null);
            var serviceName = keyParameters.ServiceName.GetValueOrDefault(null);
            if (!string.IsNullOrEmpty(signingKey) && !string.IsNullOrEmpty(serviceName))
            {
                WithServiceSigning(serviceName, signingKey, keyParameters.SigningAlgorithm.GetValueOrDefault(null));
            }

            var instanceId = keyParameters.InstanceId.GetValueOrDefault(null);
            if (!string.IsNullOrEmpty(instanceId))
            {
                WithInstanceId(instanceId);
            }

            foreach (var header in settings.IncomingHeaders.GetValueOrDefault(null) ?? Enumerable.Empty<KeyValuePair<string, IEnumerable<string>>>())
            {
                WithHeader(header.Key, new StringValues(header.Value.ToArray()));
            }

            foreach (var header in settings.Headers.GetValueOrDefault(null) ?? Enumerable.Empty<KeyValuePair<string, string>>())
            {
                WithHeader(header.Key, header.Value);
            }

            // The timeout bounds all attempts together, as in CreatePolicy.
            if (settings.MaxRetryCount.HasValue || settings.Timeout.HasValue)
            {
                WithPolicy(CreatePolicy(
                    Math.Max(settings.MaxRetryCount.GetValueOrDefault(2), 0),
                    settings.Timeout.HasValue ? (int)Math.Ceiling(settings.Timeout.Value.TotalSeconds) : 30));
            }
        }
    }
}
