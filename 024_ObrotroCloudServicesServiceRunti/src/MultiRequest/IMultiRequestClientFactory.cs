using System.Collections.Generic;
using System.Net.Http;
using Obrotro.CloudServices.ServiceRuntime.ApiClient;

namespace Obrotro.CloudServices.ServiceRuntime.MultiRequest
{
    /// <summary>
    /// Defines the mechanism for creating a new <see cref="IMultiRequestClient"/> instance.
    /// </summary>
    public interface IMultiRequestClientFactory
    {
        /// <summary>
        /// Constructs a new <see cref="IMultiRequestClient"/> instance.
        /// </summary>
        /// <param name="serviceUris">The collection of base URI's to target in requests.</param>
        /// <param name="requestSettings">The configuration settings for request options passed to the underlying <see cref="IServiceClient"/> factory.</param>
        /// <param name="httpMessageHandler">The message handler to use when issuing requests. If null, the ServiceClientHandlerFactory is expected to supply one.</param>
        /// <param name="disposeHandler">When true and the <paramref name="httpMessageHandler"/> parameter is also specified (meaning the caller supplies the handler instance), the handler will be disposed with the client.</param>
        /// <returns>An instance of an <see cref="IMultiRequestClient"/>.</returns>
        IMultiRequestClient CreateClient(IEnumerable<string> serviceUris, RequestSettings requestSettings, HttpMessageHandler httpMessageHandler = null, bool disposeHandler = false);
    }
}
