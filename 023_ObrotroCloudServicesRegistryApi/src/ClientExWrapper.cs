/*
 * Forwards requests to a wrapped service client in three call shapes: discarding the body,
 * converting it to a simple value, or deserializing JSON. Any HttpRequestException is rethrown as
 * a RegistryException carrying the message, details and status code taken from it, while other
 * exceptions pass through unchanged.
 */
namespace Obrotro.CloudServices.Registry.Api;

using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using Obrotro.CloudServices.AspNetCore.ApiClient;

/// <summary>
/// For internal use only. Provides simplified and generalized error handling. 
/// </summary>
internal class ClientExWrapper<TClient> where TClient : ServiceClient<TClient>, IDisposable
{
    public ClientExWrapper(ServiceClient<TClient> client)
    {
        _client = client;
    }

    public async Task AsDiscard(IServiceRequest request, CancellationToken token = default)
    {
        try
        {
            await _client.ReturnDiscard(request, token).ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            throw new RegistryException(ex.Message, ex.GetDetails(), ex.GetStatusCode());
        }
    }

    public async Task<T> AsValue<T>(IServiceRequest request, ReturnStyle returnStyle = ReturnStyle.ExceptionWhenNotSuccessful, CancellationToken token = default) where T : IConvertible
    {
        try
        {
            return await _client.ReturnAs<T>(request, returnStyle, token).ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            throw new RegistryException(ex.Message, ex.GetDetails(), ex.GetStatusCode());
        }
    }

    /// <summary>
    /// T must be a reference type, for JSON object results; AsValue covers IConvertible types such
    /// as int or bool.
    /// </summary>
    public async Task<T> AsJson<T>(IServiceRequest request, ReturnStyle returnStyle = ReturnStyle.ExceptionWhenNotSuccessful, CancellationToken token = default) where T : class
    {
        try
        {
            return await _client.ReturnJson<T>(request, returnStyle, token).ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            throw new RegistryException(ex.Message, ex.GetDetails(), ex.GetStatusCode());
        }
    }

    /// <summary>
    /// Set once by the constructor and shared by all three methods, which hold no other state.
    /// </summary>
    public ServiceClient<TClient> _client;
}
