using System;
using System.Net.Http;
using Obrotro.CloudServices.ServiceRuntime.ApiClient;

namespace Obrotro.CloudServices.Customers.ApiClient
{
    // Factory class to create Customers Client.
    public interface ICustomersClientFactory
    {
        // <summary>
        // Create Customers Client
        // </summary>
        ICustomersClient CreateClient(Uri serviceUri, RequestSettings settings = default, HttpMessageHandler handler = null, bool disposeHandler = true);
    }
}
