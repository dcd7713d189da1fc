using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Http.Json;
using Obrotro.CloudServices.AspNetCore.ApiClient;
using Obrotro.CloudServices.Registry.Api.Models;

namespace Obrotro.CloudServices.Registry.Api.Clients
{
    /// <summary>
    /// SDK for accessing the Registry Resource Locations REST APIs.
    /// </summary>
    public sealed class RegistryLocationsClient : ServiceClient<RegistryLocationsClient>, IRegistryLocationsClient
    {
        /// <summary>
        /// The single-item calls below write this same segment as literal text, so both must change
        /// together.
        /// </summary>
        private const string ResourceLocationsPath = "resourcelocations";
        private const string AllResourceLocationsPath = "allresourcelocations";

        /// <summary> 
        /// initialize a RegistryLocationsClient with a URI
        /// </summary>
        /// <param name="uri">The `registry api url</param>
        public RegistryLocationsClient(string uri)
            : base(uri)
        {
        }

        /// <summary> 
        /// initialize a RegistryLocationsClient with a HttpClient
        /// </summary>
        /// <param name="client">An http client</param>
        public RegistryLocationsClient(HttpClient client)
            : base(client)
        {
        }

        /// <summary> Create a RegistryLocationsClient whose bearer token and headers come from the request settings.
        /// </summary>
        public RegistryLocationsClient(System.Uri serviceUri, ServiceRuntime.ApiClient.RequestSettings settings, HttpMessageHandler handler = null, bool disposeHandler = true)
            : base(serviceUri, settings, handler, disposeHandler)
        {
        }

        /// <summary> Get all the resource locations in the system. Note, a reasonable
        /// result may be returned as JSON object or not with an HTTP status of OK or not to indicate no resource locations were found.
        /// </summary>
        /// <param name="take">The number of items to return.</param>
        /// <param name="nextToken">Where to start when asking for a page of data</param>
        /// <param name="token">A fresh cancellation token to allow cancelling async tasks.</param>
        /// <returns>An object with a list of all the resource locations in the system.</returns>
        public async Task<ResourceLocationsQueryResult> GetAllResourceLocations(int take = 0, string nextToken = "", CancellationToken token = default)
        {
            // take is always sent, even at 0; nextToken is left off when null or empty, which asks
            // for the first page.
            var request = ServiceRequest.Get(AllResourceLocationsPath)
                                        .WithQuery("take", take)
                                        .WithQueryIfNotNullOrEmpty("nextToken", nextToken)
                                        .Build();

            // A null result is replaced below with an empty page holding a count of 0 and an empty
            // continuation token.
            var allResourceLocations = await ReturnJson<ResourceLocationsQueryResult>(request, ReturnStyle.DefaultWhenNotSuccessful, token).ConfigureAwait(false);

            // Return as empty result. Do not return null which may be an error.
            allResourceLocations ??= new ResourceLocationsQueryResult
            {
                Results = new List<ResourceLocationWithCustomerModel>(),
                ContinuationToken = "",
                Count = 0
            };

            return allResourceLocations;
        }

        /// <summary> 
        /// Get all the resource locations in the system. Note, a reasonable
        /// result may be returned as JSON object or not with an HTTP status of
        /// OK or not to indicate no resource locations were found.
        /// </summary>
        /// <returns>An object with a list of all the resource locations in the system.</returns>
        public async Task<ResourceLocationsResultsModel> GetResourceLocations(CancellationToken token = default)
        {
            var request = ServiceRequest.Get(ResourceLocationsPath).Build();
            var allLocations = await ReturnJson<ResourceLocationsResultsModel>(request, ReturnStyle.DefaultWhenNotSuccessful, token).ConfigureAwait(false);
            // Callers can enumerate Items without a null check.
            allLocations ??= new ResourceLocationsResultsModel { Items = new List<ResourceLocationModel>() }; // Return as empty result. Do not return null which may be an error.

            return allLocations;
        }

        /// <summary> 
        /// Gets the specified resource location.
        /// </summary>
        /// <param name="id"> Id of resource location we need to retrieve </param>
        /// <param name="token">A fresh cancellation token to allow cancelling async tasks.</param>
        /// <returns>The resource location as a <see cref="ResourceLocationModel"/></returns>
        public async Task<ResourceLocationModel> GetResourceLocation(string id, CancellationToken token = default)
        {
            var request = ServiceRequest.Get($"resourcelocations/{id}").Build();
            // Failures here throw a plain Exception holding only the status code, not a
            // RegistryException.
            var response = await ReturnRaw(request, token).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                throw new System.Exception($"Registry returned an unsuccessful response {response.StatusCode}.");
            }

            // The body is read with the shared JSON options so property naming matches the request
            // bodies.
            return await response.Content.ReadFromJsonAsync<ResourceLocationModel>(ServiceRequest.JsonOptions, token).ConfigureAwait(false);
        }

        /// <summary> 
        /// Create a new resource location for the customer determined from the HTTP request Obrotro-TransactionId header.
        /// </summary>
        /// <param name="model">Location of the resource.</param>
        /// <param name="token">A fresh cancellation token to allow cancelling async tasks.</param>
        /// <returns> A <see cref="ResourceLocationModel"/> of the newly created resource location. </returns>
        public async Task<ResourceLocationModel> CreateResourceLocation(ResourceLocationModel model, CancellationToken token = default)
        {

            // The model is sent without a null check; the customer is taken from the request
            // header, not from this model.
            var request = ServiceRequest.Post(ResourceLocationsPath)
                                        .WithBodyAsJson(model)
                                        .Build();

            var response = await ReturnRaw(request, token).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                throw new System.Exception($"Registry returned an unsuccessful response {response.StatusCode}.");
            }

            return await response.Content.ReadFromJsonAsync<ResourceLocationModel>(ServiceRequest.JsonOptions, token).ConfigureAwait(false);
        }

        /// <summary> 
        /// Update a single resource location for the customer determined from the HTTP request Obrotro-TransactionId header.
        /// </summary>
        /// <param name="model">Location of the resource.</param>
        /// <param name="token">A fresh cancellation token to allow cancelling async tasks.</param>
        /// <returns> A <see cref="ResourceLocationModel"/> of the resource location. </returns>
        public async Task<ResourceLocationModel> UpdateResourceLocation(string id, ResourceLocationUpdateModel model, CancellationToken token = default)
        {
            // The id is put into the path unescaped.
            var request = ServiceRequest.Put($"resourcelocations/{id}")
                                        .WithBodyAsJson(model)
                                        .Build();

            var response = await ReturnRaw(request, token).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                throw new System.Exception($"Registry returned an unsuccessful response {response.StatusCode}.");
            }

            return await response.Content.ReadFromJsonAsync<ResourceLocationModel>(ServiceRequest.JsonOptions, token).ConfigureAwait(false);
        }


        /// <summary> 
        /// Deletes the resource location provided that the 
        /// customer deletes their own resource location.
        /// </summary>
        /// <param name="id"> The id of the resource location. </param>
        /// <param name="token">A fresh cancellation token to allow cancelling async tasks.</param>
        public async Task<bool> DeleteResourceLocation(string id, CancellationToken token = default)
        {
            var request = ServiceRequest.Delete($"resourcelocations/{id}").Build();

            var response = await ReturnRaw(request, token).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                throw new System.Exception($"Registry returned an unsuccessful response {response.StatusCode}.");
            }

            // A failure throws instead of returning false, so every value this method returns is
            // true.
            return true;
        }
    } 
}
