/*
 * Implements the factory interface by building a CustomersClient from the service URI, request
 * settings and optional HTTP message handler.
 */
using System;
using System.Net.Http;
using Obrotro.CloudServices.ServiceRuntime.ApiClient;

namespace Obrotro.CloudServices.Customers.ApiClient
{
    public sealed class CustomersClientFactory : ICustomersClientFactory
    {
        public ICustomersClient CreateClient(Uri serviceUri, RequestSettings settings = default, HttpMessageHandler handler = null, bool disposeHandler = true)
        {
            // Each call builds a fresh client, with every argument passed through unchanged.
            return new CustomersClient(serviceUri, settings, handler, disposeHandler);
        }
    }
}
