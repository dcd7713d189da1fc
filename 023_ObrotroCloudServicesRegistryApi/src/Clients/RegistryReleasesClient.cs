/*
 * Calls the registry's releases endpoints: a GET of releases, a POST of a customer release query
 * to the same path, and a GET of releases/current. GetRelease fetches the raw response and
 * deserializes it itself. Any HttpRequestException raised along the way becomes a
 * RegistryReleasesClientException that keeps the original message and, when a response was
 * received, its status code. The other two methods rely on the base class's ReturnJson instead.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AspNetCore.ApiClient;
using Obrotro.CloudServices.Registry.Api.Models;

namespace Obrotro.CloudServices.Registry.Api.Clients
{
    public class RegistryReleasesClient : ServiceClient<RegistryReleasesClient>, IRegistryReleasesClient
    {
        private const string ReleasesPath = "releases";

        public RegistryReleasesClient(string uri)
            : base(uri)
        { }

        public RegistryReleasesClient(HttpClient client)
            : base(client)
        { }
        public async Task<GetReleaseResultModel> GetRelease(CancellationToken token = default(CancellationToken))
        {
            // This is declared before the try so the catch can read its status code. It stays null
            // if ReturnRaw throws, and StatusCode is then null.
            HttpResponseMessage response = null;
            try
            {
                var request = ServiceRequest.Get(ReleasesPath).Build();

                response = await base.ReturnRaw(request, token).ConfigureAwait(false);
                // The body is deserialized with the shared ServiceRequest.JsonOptions. Only
                // HttpRequestException is caught below, so a JSON or cancellation exception passes
                // through unchanged.
                var responseData = await response.Content.ReadFromJsonAsync<GetReleaseResultModel>(ServiceRequest.JsonOptions, token).ConfigureAwait(false);

                return responseData;
            }
            catch (HttpRequestException e)
            {
                // The fixed text becomes Message, and the caught exception's message becomes
                // Detail.
                throw new RegistryReleasesClientException("Registry returned an unsuccessful response.", e.Message, response?.StatusCode);
            }
        }

        public async Task<CustomersReleaseResultModel> GetReleases(CustomersReleaseModel model, CancellationToken token = default)
        {
            var request = ServiceRequest.Post(ReleasesPath).WithBodyAsJson(model).Build();
            var result = await ReturnJson<CustomersReleaseResultModel>(request, ReturnStyle.ExceptionWhenNotSuccessful, token).ConfigureAwait(false);
            return result;
        }

        public async Task<GetCurrentReleaseResultModel> GetCurrentReleases(CancellationToken token = default)
        {
            // This uses a literal path rather than ReleasesPath, so renaming that constant leaves
            // this route as it is.
            var request = ServiceRequest.Get("releases/current").Build();
            var result = await ReturnJson<GetCurrentReleaseResultModel>(request, ReturnStyle.ExceptionWhenNotSuccessful, token).ConfigureAwait(false);
            return result;
        }
    }

    /// <summary>
    /// Derives from HttpRequestException, so catch blocks written for that type still catch it.
    /// </summary>
    public class RegistryReleasesClientException : HttpRequestException
    {
        public RegistryReleasesClientException(string message, string detail, HttpStatusCode? statusCode)
            : base(message)
        {
            Detail = detail;
            StatusCode = statusCode;
         }

        public string Detail { get; }

        public HttpStatusCode? StatusCode { get; }
    }
}
