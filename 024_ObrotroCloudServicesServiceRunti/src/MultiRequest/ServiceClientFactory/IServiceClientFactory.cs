using System.Net.Http;
using Obrotro.CloudServices.ServiceRuntime.ApiClient;

namespace Obrotro.CloudServices.ServiceRuntime.MultiRequest.ServiceClientFactory
{
    /// <summary>
    /// Defines a factory to use for constructing new <see cref="IServiceClient"/> instances.
    /// </summary>
    public interface IServiceClientFactory
    {
        /// <summary>
        /// Constructs a new <see cref="IServiceClient"/> instance.
        /// </summary>
        /// <param name="serviceUri">The base Uri to target.</param>
        /// <param name="settings">The settings for the client instance.</param>
        /// <param name="handler">The message handler to use when issuing requests.</param>
        /// <param name="disposeHandler">Indicates whether to dispose of the handler if supplied by the caller.</param>
        /// <returns>The <see cref="IServiceClient"/>.</returns>
        IServiceClient CreateClient(string serviceUri, RequestSettings settings, HttpMessageHandler handler = null, bool disposeHandler = true);
    }
}
