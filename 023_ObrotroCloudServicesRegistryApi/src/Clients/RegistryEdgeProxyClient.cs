using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AspNetCore.ApiClient;

namespace Obrotro.CloudServices.Registry.Api.Clients
{
    /// <summary>
    /// SDK for accessing the Registry Edge Proxy REST API.
    /// </summary>
    public sealed class RegistryEdgeProxyClient : ServiceClient<RegistryEdgeProxyClient>, IRegistryEdgeProxyClient
    {
        /// <summary>
        /// Every call here, including delete with or without a path, goes to this one relative
        /// path.
        /// </summary>
        private const string EdgeProxyPath = "edgeproxy";

        /// <summary> initialize a RegistryEdgeProxyClient with a URI.
        /// </summary>
        /// <param name="uri">The resource manager url</param>
        public RegistryEdgeProxyClient(string uri)
            : base(uri)
        {
        }

        /// <summary> initialize a RegistryEdgeProxyClient with a HttpClient.
        /// </summary>
        /// <param name="client">An http client</param>
        public RegistryEdgeProxyClient(HttpClient client)
            : base(client)
        {
        }
        /// <summary> Set edge proxy rules
        /// </summary>
        /// <returns>Returns a http status code.</returns>
        public async Task<HttpStatusCode> SetEdgeProxy(string customer, List<EdgeProxyEndpoint> edgeProxyConfig, CancellationToken token = default)
        {
            // The customer argument is not checked and not sent; only the rule list goes in the
            // body.
            ThrowIfNull(edgeProxyConfig, nameof(edgeProxyConfig));

            var request = ServiceRequest.Post(EdgeProxyPath)
                                           .WithBodyAsJson(edgeProxyConfig)
                                           .Build();

            // ReturnRaw's status is returned to the caller, so a failed response reaches the
            // caller as a status code here, not as an exception from this method.
            var response = await ReturnRaw(request, token).ConfigureAwait(false);
            return response.StatusCode;
        }

        /// <summary> Get edge proxy rules
        /// </summary>
        /// <returns>Returns the edge proxy rules as a <see cref="GetEdgeProxyConfigurationResults"/>.</returns>
        public async Task<GetEdgeProxyConfigurationResults> GetEdgeProxy(CancellationToken token = default)
        {
            var request = ServiceRequest.Get(EdgeProxyPath).Build();
            var results = await ReturnJson<GetEdgeProxyConfigurationResults>(request, ReturnStyle.DefaultWhenNotSuccessful, token).ConfigureAwait(false);
            // A null result becomes an empty list marked NotFound, so callers never receive null.
            return results ?? new GetEdgeProxyConfigurationResults() { EdgeProxyConfiguration = new List<EdgeProxyEndpoint>(), HttpStatusCode = HttpStatusCode.NotFound };
        }

        /// <summary>
        /// Delete an edge proxy config
        ///
        /// If path is not supplied the entire config is deleted. 
        /// If path is supplied only this path is deleted. 
        /// </summary>
        /// <param name="customer">The customer calling this method</param>
        /// <param name="path"> Path to delete out of the config, or null to delete all</param>
        /// <param name="token"> A fresh cancellation token to allow cancelling async tasks </param>
        public async Task<HttpStatusCode> DeleteEdgeProxy(string customer, string path = null, CancellationToken token = default)
        {
            var builder = ServiceRequest.Delete(EdgeProxyPath);
            // With no path the query is left off and the whole configuration is deleted; an empty
            // string counts as no path.
            if (!string.IsNullOrEmpty(path))
            {
                // The path is added unescaped here, unlike the reseller id in the terms client.
                builder.WithQuery("path", path);
            }

            var request = builder.Build();
            var response = await ReturnRaw(request, token).ConfigureAwait(false);

            return response.StatusCode;
        }
    }
}
