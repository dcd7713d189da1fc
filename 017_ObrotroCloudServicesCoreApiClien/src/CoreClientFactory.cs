using System;
using System.Net.Http;
using Obrotro.CloudServices.ServiceRuntime.ApiClient;

namespace Obrotro.CloudServices.Core.ApiClient
{
    /// <summary>
    /// You should use this class to obtain instances of <see cref="ICoreClient" />.
    /// </summary>
    public sealed class CoreClientFactory : ICoreClientFactory
    {
        /// <inheritdoc />
        public ICoreClient CreateClient(Uri serviceUri, RequestSettings settings = default, HttpMessageHandler handler = null, bool disposeHandler = true)
        {
            // The handler is only disposed with the client when disposeHandler is true, so pass
            // false when one handler is shared across several clients.
            return new CoreClient(serviceUri, settings: settings, handler: handler, disposeHandler: disposeHandler);
        }
    }
}
