namespace Obrotro.CloudServices.Trust.Api
{
    using System;
    using System.Net.Http;
    using Obrotro.CloudServices.ServiceRuntime.ApiClient;

    /// <summary>
    /// Factory for creating instances of <see cref="ITrustClient"/>
    /// </summary>
    public interface ITrustClientFactory
    {
        /// <summary>
        /// Creates a <see cref="ITrustClient"/> with the given service URI and request settings.
        /// </summary>
        /// <returns>A <see cref="ITrustClient"/> with the given service URI and request settings.</returns>
        ITrustClient CreateClient(Uri serviceUri, RequestSettings settings = default, HttpMessageHandler handler = null, bool disposeHandler = true);
    }
}
