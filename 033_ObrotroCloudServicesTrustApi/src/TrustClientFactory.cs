namespace Obrotro.CloudServices.Trust.Api
{
    using System;
    using System.Net.Http;
    using Obrotro.CloudServices.ServiceRuntime.ApiClient;

    /// <summary>
    /// Factory for creating instances of <see cref="ITrustClient"/>
    /// </summary>
    public sealed class TrustClientFactory : ITrustClientFactory
    {
        /// <summary>
        /// Creates a <see cref="TrustClient"/> with the given service URI and request settings.
        /// </summary>
        /// <returns>A <see cref="TrustClient"/> with the given service URI and request settings.</returns>
        public ITrustClient CreateClient(Uri serviceUri, RequestSettings settings = default, HttpMessageHandler handler = null, bool disposeHandler = true)
        {
            // Every call returns a new client, and settings, handler and disposeHandler pass
            // through unchanged. With disposeHandler true (the default), a shared handler passed
            // in should not be reused after this client is disposed.
            return new TrustClient(serviceUri, settings, handler, disposeHandler);
        }
    }
}
