/*
 * Declares one factory method that returns an ICoreClient for a service URI, with optional
 * settings, handler and handler-disposal flag.
 */
using Obrotro.CloudServices.ServiceRuntime.ApiClient;
using System;
using System.Net.Http;

namespace Obrotro.CloudServices.Core.ApiClient
{
    public interface ICoreClientFactory
    {
        ICoreClient CreateClient(Uri serviceUri, RequestSettings settings = default,
            HttpMessageHandler handler = null, bool disposeHandler = true);
    }
}
