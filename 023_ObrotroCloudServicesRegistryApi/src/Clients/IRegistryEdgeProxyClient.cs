/*
 * Declares a disposable client contract for edge proxy settings, where a configuration is a list
 * of path, endpoint and port entries. SetEdgeProxy sends such a list for a customer. GetEdgeProxy
 * returns a list together with the HTTP status. DeleteEdgeProxy takes a customer and an optional
 * path that defaults to null.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.Registry.Api.Clients
{
    public sealed class EdgeProxyEndpoint
    {
        public string Path { get; set; }
        public string Endpoint { get; set; }
        public int Port { get; set; }
    }

    /// <summary>
    /// Carries the endpoint list and the HTTP status code of the call together in one result.
    /// </summary>
    public sealed class GetEdgeProxyConfigurationResults
    {
        public List<EdgeProxyEndpoint> EdgeProxyConfiguration { get; set; }
        public HttpStatusCode HttpStatusCode { get; set; }
    }

    public interface IRegistryEdgeProxyClient : IDisposable
    {
        Task<HttpStatusCode> SetEdgeProxy(string customer, List<EdgeProxyEndpoint> edgeProxyConfig, CancellationToken token = default(CancellationToken));
        Task<GetEdgeProxyConfigurationResults> GetEdgeProxy(CancellationToken token = default(CancellationToken));
        Task<HttpStatusCode> DeleteEdgeProxy(string customer, string path = null, CancellationToken token = default(CancellationToken));
    }
}
