/*
 * Four raw HTTP calls, one per verb, each taking a cancellation token, a path and optional
 * key-value parameters and returning the unparsed HttpResponseMessage. The POST and PUT calls also
 * send a request object as JSON, and through IDisposable the client is disposed by whoever holds
 * it.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.ServiceRuntime.ApiClient
{
    /// <summary>
    /// The raw calls of <see cref="ServiceClient"/> that callers reach through factories.
    /// </summary>
    public interface IServiceClient : IDisposable
    {
        Task<HttpResponseMessage> RawGetAsync(CancellationToken cancellationToken, string path, params KeyValuePair<string, string>[] parameters);

        Task<HttpResponseMessage> RawPostJsonAsync<TRequest>(CancellationToken cancellationToken, string path, TRequest request, params KeyValuePair<string, string>[] parameters);

        Task<HttpResponseMessage> RawPutJsonAsync<TRequest>(CancellationToken cancellationToken, string path, TRequest request, params KeyValuePair<string, string>[] parameters);

        Task<HttpResponseMessage> RawDeleteAsync(CancellationToken cancellationToken, string path, params KeyValuePair<string, string>[] parameters);
    }
}
