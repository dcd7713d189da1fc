using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.ServiceRuntime.ApiClient;

namespace Obrotro.CloudServices.ServiceRuntime.MultiRequest
{
    /// <summary>
    /// Defines a client for issuing HTTP protocol requests to a multiple remote endpoints,
    /// collecting successful responses and errors, and managing request fan-out throttling.
    /// </summary>
    public interface IMultiRequestClient : IDisposable
    {
        /// <summary>
        /// Issues multiple HTTP GET requests, one for each remote endpoint configured for this client instance.
        /// </summary>
        /// <typeparam name="TResponse">The expected type of each response deserialized from the body.</typeparam>
        /// <param name="options">Options for managing requests and handling responses.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="path">Relative path of the API endpoint from the base api uri.</param>
        /// <param name="parameters">The query string parameters.</param>
        /// <returns>Collection of response values</returns>
        Task<IEnumerable<TResponse>> GetAsync<TResponse>(MultiRequestOptions options, CancellationToken cancellationToken, string path, params KeyValuePair<string, string>[] parameters);

        /// <summary>
        /// Issues multiple HTTP POST requests, one for each remote endpoint configured for this client instance.
        /// The request object will be serialized using JSON.NET to JSON.
        /// </summary>
        /// <typeparam name="TRequest">The type of the request object to be serialized as JSON in the body.</typeparam>
        /// <typeparam name="TResponse">The expected type of each response deserialized from the body.</typeparam>
        /// <param name="options">Options for managing requests and handling responses.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="path">Relative path of the API endpoint from the base api uri.</param>
        /// <param name="request">The request object.</param>
        /// <param name="parameters">The query string parameters.</param>
        /// <returns>Collection of response values</returns>
        Task<IEnumerable<TResponse>> PostJsonAsync<TRequest, TResponse>(MultiRequestOptions options, CancellationToken cancellationToken, string path, TRequest request, params KeyValuePair<string, string>[] parameters);

        /// <summary>
        /// Issues multiple HTTP PUT requests, one for each remote endpoint configured for this client instance.
        /// The request object will be serialized using JSON.NET to JSON.
        /// </summary>
        /// <typeparam name="TRequest">The type of the request object to be serialized as JSON in the body.</typeparam>
        /// <typeparam name="TResponse">The expected type of each response deserialized from the body.</typeparam>
        /// <param name="options">Options for managing requests and handling responses.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="path">Relative path of the API endpoint from the base api uri.</param>
        /// <param name="request">The request object.</param>
        /// <param name="parameters">The query string parameters.</param>
        /// <returns>Collection of response values</returns>
        Task<IEnumerable<TResponse>> PutJsonAsync<TRequest, TResponse>(MultiRequestOptions options, CancellationToken cancellationToken, string path, TRequest request, params KeyValuePair<string, string>[] parameters);

        /// <summary>
        /// Issues multiple HTTP DELETE requests, one for each remote endpoint configured for this client instance.
        /// </summary>
        /// <typeparam name="TResponse">The expected type of each response deserialized from the body.</typeparam>
        /// <param name="options">Options for managing requests and handling responses.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="path">Relative path of the API endpoint from the base api uri.</param>
        /// <param name="parameters">The query string parameters.</param>
        /// <returns>Collection of response values</returns>
        Task<IEnumerable<TResponse>> DeleteAsync<TResponse>(MultiRequestOptions options, CancellationToken cancellationToken, string path, params KeyValuePair<string, string>[] parameters);

        /// <summary>
        /// Issues multiple HTTP PUT requests, one for each remote endpoint configured for this client instance.
        /// This method allows an arbitrary send/request method to be specified, using the a <see cref="Func{T,TResult}"/>
        /// parameter for <paramref name="sendFunction"/>. The callback will receive as its argument a new <see cref="IServiceClient"/>
        /// instance to use to issue the request.
        /// </summary>
        /// <typeparam name="TResponse">The expected type of each response deserialized from the body.</typeparam>
        /// <param name="options">Options for managing requests and handling responses.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="sendFunction">The arbitrary HTTP callback to execute the request.</param>
        /// <returns>Collection of response values</returns>
        Task<IEnumerable<TResponse>> SendManyAsync<TResponse>(MultiRequestOptions options, CancellationToken cancellationToken, Func<IServiceClient, Task<HttpResponseMessage>> sendFunction);

        /// <summary>
        /// Issues multiple HTTP GET requests, one for each remote endpoint configured for this client instance.
        /// This method returns a collection of <see cref="HttpResponseMessage"/> objects containing the response status, headers, and body raw content.The caller is
        /// responsible for deserializing the body content if desired.
        /// </summary>
        /// <param name="options">Options for managing requests and handling responses.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="path">Relative path of the API endpoint from the base api uri.</param>
        /// <param name="parameters">The query string parameters.</param>
        /// <returns>Collection of response messages</returns>
        /// <exception cref="MultiRequestException">Thrown when evaluation of the success policy determines a failure.</exception>
        /// <exception cref="MultiRequestTimeoutException">Thrown when evaluation of the success policy determines a timeout occurred.</exception>
        /// <exception cref="InvalidOperationException">The evaluation of the fan-in condition resulted in an unforeseen exception.</exception>
        Task<IEnumerable<HttpResponseMessage>> RawGetAsync(MultiRequestOptions options, CancellationToken cancellationToken, string path, params KeyValuePair<string, string>[] parameters);

        /// <summary>
        /// Issues multiple HTTP POST requests, one for each remote endpoint configured for this client instance.
        /// This method returns a collection of <see cref="HttpResponseMessage"/> objects containing the response status, headers, and body raw content.The caller is
        /// responsible for deserializing the body content if desired.
        /// </summary>
        /// <typeparam name="TRequest">The type of the request object to be serialized as JSON in the body.</typeparam>
        /// <param name="options">Options for managing requests and handling responses.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="path">Relative path of the API endpoint from the base api uri.</param>
        /// <param name="request">The request object.</param>
        /// <param name="parameters">The query string parameters.</param>
        /// <returns>Collection of response messages</returns>
        /// <exception cref="MultiRequestException">Thrown when evaluation of the success policy determines a failure.</exception>
        /// <exception cref="MultiRequestTimeoutException">Thrown when evaluation of the success policy determines a timeout occurred.</exception>
        /// <exception cref="InvalidOperationException">The evaluation of the fan-in condition resulted in an unforeseen exception.</exception>
        Task<IEnumerable<HttpResponseMessage>> RawPostJsonAsync<TRequest>(MultiRequestOptions options, CancellationToken cancellationToken, string path, TRequest request, params KeyValuePair<string, string>[] parameters);

        /// <summary>
        /// Issues multiple HTTP PUT requests, one for each remote endpoint configured for this client instance.
        /// This method returns a collection of <see cref="HttpResponseMessage"/> objects containing the response status, headers, and body raw content.The caller is
        /// responsible for deserializing the body content if desired.
        /// </summary>
        /// <typeparam name="TRequest">The type of the request object to be serialized as JSON in the body.</typeparam>
        /// <param name="options">Options for managing requests and handling responses.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="path">Relative path of the API endpoint from the base api uri.</param>
        /// <param name="request">The request object.</param>
        /// <param name="parameters">The query string parameters.</param>
        /// <returns>Collection of response messages</returns>
        /// <exception cref="MultiRequestException">Thrown when evaluation of the success policy determines a failure.</exception>
        /// <exception cref="MultiRequestTimeoutException">Thrown when evaluation of the success policy determines a timeout occurred.</exception>
        /// <exception cref="InvalidOperationException">The evaluation of the fan-in condition resulted in an unforeseen exception.</exception>
        Task<IEnumerable<HttpResponseMessage>> RawPutJsonAsync<TRequest>(MultiRequestOptions options, CancellationToken cancellationToken, string path, TRequest request, params KeyValuePair<string, string>[] parameters);

        /// <summary>
        /// Issues multiple HTTP DELETE requests, one for each remote endpoint configured for this client instance.
        /// This method returns a collection of <see cref="HttpResponseMessage"/> objects containing the response status, headers, and body raw content.The caller is
        /// responsible for deserializing the body content if desired.
        /// </summary>
        /// <param name="options">Options for managing requests and handling responses.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="path">Relative path of the API endpoint from the base api uri.</param>
        /// <param name="parameters">The query string parameters.</param>
        /// <returns>Collection of response messages</returns>
        /// <exception cref="MultiRequestException">Thrown when evaluation of the success policy determines a failure.</exception>
        /// <exception cref="MultiRequestTimeoutException">Thrown when evaluation of the success policy determines a timeout occurred.</exception>
        /// <exception cref="InvalidOperationException">The evaluation of the fan-in condition resulted in an unforeseen exception.</exception>
        Task<IEnumerable<HttpResponseMessage>> RawDeleteAsync(MultiRequestOptions options, CancellationToken cancellationToken, string path, params KeyValuePair<string, string>[] parameters);

        /// <summary>
        /// Issues multiple HTTP requests, one for each remote endpoint configured for this client instance.
        /// This method allows an arbitrary send/request method to be specified, using the a <see cref="Func{T,TResult}"/>
        /// parameter for <paramref name="sendFunction"/>. The callback will receive as its argument a new <see cref="IServiceClient"/>
        /// instance to use to issue the request.
        /// This method returns a collection of <see cref="HttpResponseMessage"/> objects containing the response status, headers, and body raw content.The caller is
        /// responsible for deserializing the body content if desired.
        /// </summary>
        /// <param name="options">Options for managing requests and handling responses.</param>
        /// <param name="sendFunction">The arbitrary HTTP callback to execute the request.</param>
        /// <returns>Collection of response messages</returns>
        /// <exception cref="MultiRequestException">Thrown when evaluation of the success policy determines a failure.</exception>
        /// <exception cref="MultiRequestTimeoutException">Thrown when evaluation of the success policy determines a timeout occurred.</exception>
        /// <exception cref="InvalidOperationException">The evaluation of the fan-in condition resulted in an unforeseen exception.</exception>
        Task<IEnumerable<HttpResponseMessage>> RawSendManyAsync(MultiRequestOptions options, Func<IServiceClient, Task<HttpResponseMessage>> sendFunction);
    }
}
