/*
 * Creates MultiRequestClient instances and, when the caller passes no handler, gives them one
 * process-wide HttpClientHandler that does not follow redirects.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace Obrotro.CloudServices.ServiceRuntime.MultiRequest
{
    public sealed class MultiRequestClientFactory : IMultiRequestClientFactory
    {
        public IMultiRequestClient CreateClient(IEnumerable<string> serviceUris, ApiClient.RequestSettings requestSettings, HttpMessageHandler httpMessageHandler = null, bool disposeHandler = false)
        {
            // disposeHandler defaults to false here, unlike the MultiRequestClient constructor,
            // and is passed on as given.
            return new MultiRequestClient(
                serviceUris,
                requestSettings,
                httpMessageHandler ?? HttpMessageHandler.Value,
                disposeHandler
                );
        }

        private static readonly Lazy<HttpMessageHandler> HttpMessageHandler = new Lazy<HttpMessageHandler>(GetHttpClientHandler);

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private static HttpClientHandler GetHttpClientHandler()
        {
            HttpClientHandler httpClientHandler = null;
            try
            {
                httpClientHandler = new HttpClientHandler { AllowAutoRedirect = false };
                return httpClientHandler;
            }
            catch
            {
                httpClientHandler?.Dispose();
                // A failure is returned as null, and the Lazy keeps that null for every later
                // client.
                return null;
            }
        }
    }
}
