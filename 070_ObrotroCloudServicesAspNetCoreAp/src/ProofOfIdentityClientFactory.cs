/*
 * Keeps one proof-of-identity client per service name, built from either a trust URL or a given
 * HttpClient. Both entry points lead into one internal method. It returns a cached client if there
 * is one; otherwise it sets up service signing and an optional instance id, then publishes the
 * client. Later calls with the same service name get that first client, whatever URL, HttpClient,
 * key or instance id they pass.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Http;

namespace Obrotro.CloudServices.AspNetCore.ApiClient
{
  public static class ProofOfIdentityClientFactory
  {
    private static readonly ConcurrentDictionary<string, ProofOfIdentityClient> _clients
      = new ConcurrentDictionary<string, ProofOfIdentityClient>();

    static public IProofOfIdentityClient GetOrCreate(string trustUrl, string serviceName, string signingKey, string instanceId)
    {
      if (string.IsNullOrEmpty(trustUrl))
      {
        throw new ArgumentNullException(nameof(trustUrl));
      }

      var trustUri = new Uri(trustUrl);
      if (trustUri.Segments.ElementAtOrDefault(1) == null)
      {
        throw new ArgumentException("POI Trust Url should contain at least the default 'root' customerId");
      }

      return CreateOrGetInternal(trustUrl, null, serviceName, signingKey, instanceId);
    }

    static public IProofOfIdentityClient GetOrCreate(HttpClient httpClient, string serviceName, string signingKey, string instanceId)
    {
      return CreateOrGetInternal(string.Empty, httpClient, serviceName, signingKey, instanceId);
    }

    private static IProofOfIdentityClient CreateOrGetInternal(string trustUrl, HttpClient httpClient, string serviceName, string signingKey, string instanceId)
    {
      if (string.IsNullOrEmpty(serviceName))
      {
        throw new ArgumentNullException(nameof(serviceName));
      }

      if (_clients.TryGetValue(serviceName, out ProofOfIdentityClient client))
      {
        return client;
      }

      // NOTE: Options when creating the client:
      //  - based on trust url --> for API client build as service or SDK outside service
      //  - based on given HttpClient --> for API clients build as Job-Handler

      if (!string.IsNullOrEmpty(trustUrl))
      {
        client = new ProofOfIdentityClient(trustUrl);
      }
      else
      {
        client = new ProofOfIdentityClient(httpClient);
      }

      client
        .WithServiceSigning(serviceName, signingKey, null)
        ;

      if (!string.IsNullOrEmpty(instanceId))
      {
        client.WithInstanceId(instanceId);
      }

      // If another thread added this name first, the new client is disposed and the stored one is
      // read back below, so every caller shares one instance.
      if (!_clients.TryAdd(serviceName, client))
      {
        // NOTE: failure on add is probably because a different parallel thread finished first.
        client.Dispose();
      }

      if (_clients.TryGetValue(serviceName, out client))
      {
        return client;
      }

      return null;
    }
  }
}
