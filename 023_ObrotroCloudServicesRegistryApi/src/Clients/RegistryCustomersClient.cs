/*
 * Creates and deletes customers by sending POST and DELETE requests under the customers path of
 * the base client.
 */
namespace Obrotro.CloudServices.Registry.Api.Clients;

using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AspNetCore.ApiClient;
using Models;

/// <summary>
/// <inheritdoc/>
/// </summary>
public sealed class RegistryCustomersClient : ServiceClient<RegistryCustomersClient>, IDisposable
{
    /// <summary>
    /// <inheritdoc/>
    /// </summary>
    public RegistryCustomersClient(string uri) : base(uri)
    {
    }

    /// <summary>
    /// <inheritdoc/>
    /// </summary>
    public RegistryCustomersClient(HttpClient client) : base(client)
    {
    }

    private const string CustomersPath = "customers";

    /// <inheritdoc/>
    public async Task<HttpStatusCode> SetCustomer(CustomerCreateModel customer, CancellationToken token = default)
    {
        // A missing customer or an empty name returns BadRequest without sending any request, so
        // the caller gets a status code rather than an exception.
        if (customer == null || string.IsNullOrEmpty(customer.Name))
        {
            return HttpStatusCode.BadRequest;
        }

        var request = ServiceRequest.Post(CustomersPath)
            .WithBodyAsJson(customer)
            .Build();

        // Only the status code of the raw response is read; the body is not used.
        var response = await ReturnRaw(request, token).ConfigureAwait(false);

        return response.StatusCode;
    }

    /// <inheritdoc/>
    public async Task<bool> DeleteCustomer(string customer, CancellationToken token = default)
    {
        ThrowIfNullOrEmpty(customer, nameof(customer));

        var request = ServiceRequest
            .Delete($"{CustomersPath}/{customer}")
            .Build();

        // StatusCodeAsBool asks the client to report the response status as a bool instead of a
        // parsed body.
        return await ReturnAs<bool>(request, ReturnStyle.StatusCodeAsBool, token).ConfigureAwait(false);
    }
}
