/*
 * Hands out one shared proof-of-identity client per service name and caches it in a static
 * concurrent dictionary. Both public overloads go through CreateOrGetInternal. One builds the
 * client from a trust URL and the other from an existing HttpClient. Each new client is configured
 * with the signing key and an optional instance id before it is cached.
 */
using System;
using System.Collections.Concurrent;
using System.Net.Http;

namespace Obrotro.AspNetCore.ApiClient
{
    /// <summary/>
    public static class ProofOfIdentityClientFactory
    {
        /// <summary>
        /// Keyed only by service name, so a later call with a different URL, HttpClient, key or
        /// instance id for the same name gets the first client.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ProofOfIdentityClient> _clients = new ConcurrentDictionary<string, ProofOfIdentityClient>();

        /// <summary/>
        public static IProofOfIdentityClient GetOrCreate(string trustUrl, string serviceName, string signingKey, string instanceId)
        {
            // Only the URL overload checks its address. The HttpClient overload passes an empty
            // URL so that CreateOrGetInternal takes the HttpClient branch.
            if (string.IsNullOrEmpty(trustUrl))
            {
                throw new ArgumentNullException(nameof(trustUrl));
            }
            return CreateOrGetInternal(trustUrl, null, serviceName, signingKey, instanceId);
        }

        /// <summary/>
        public static IProofOfIdentityClient GetOrCreate(HttpClient httpClient, string serviceName, string signingKey, string instanceId)
        {
            return CreateOrGetInternal(string.Empty, httpClient, serviceName, signingKey, instanceId);
        }

        private static IProofOfIdentityClient CreateOrGetInternal(string trustUrl, HttpClient httpClient, string serviceName, string signingKey, string instanceId)
        {
            if (string.IsNullOrEmpty(serviceName))
            {
                throw new ArgumentNullException(nameof(serviceName));
            }

            // This fast path returns a cached client without building a new one.
            if (_clients.TryGetValue(serviceName, out var client))
            {
                return client;
            }

            // An empty trustUrl, as sent by the HttpClient overload, selects the HttpClient
            // constructor.
            if ( !string.IsNullOrEmpty(trustUrl) )
            {
                client = new ProofOfIdentityClient(trustUrl);
            }
            else
            {
                client = new ProofOfIdentityClient(httpClient);
            }
            client.WithServiceSigning(serviceName, signingKey, null);

            if (!string.IsNullOrEmpty(instanceId))
            {
                client.WithInstanceId(instanceId);
            }

            // Two threads can both build a client for the same name. The one that loses the TryAdd
            // disposes its own copy.
            if (!_clients.TryAdd(serviceName, client))
            {
                client.Dispose();
            }

            // Reads the dictionary again so that both racing callers return the single client that
            // was stored.
            if (_clients.TryGetValue(serviceName, out client))
            {
                return client;
            }
            return null;
        }
    }
}
