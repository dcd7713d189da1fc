/*
 * Default IServiceClientFactory used by MultiRequestClient's public constructor; it builds one
 * ServiceClient for each URI and passes the handler and disposal flag through unchanged.
 */
using System.Net.Http;
using Obrotro.CloudServices.ServiceRuntime.ApiClient;

namespace Obrotro.CloudServices.ServiceRuntime.MultiRequest.ServiceClientFactory
{
    internal sealed class ServiceClientFactory : IServiceClientFactory
    {
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "ServiceClient is disposed by caller.")]
        public IServiceClient CreateClient(string serviceUri, RequestSettings settings, HttpMessageHandler handler = null, bool disposeHandler = true)
        {
            // The caller owns the returned client; MultiRequestClient disposes its clients in
            // Dispose.
            return new ServiceClient(serviceUri, settings, handler, disposeHandler);
        }
    }
}
