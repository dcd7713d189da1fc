using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AspNetCore.ApiClient;
using Obrotro.CloudServices.Registry.Api.CanaryFeatures;
using Obrotro.CloudServices.Registry.Api.Models;
using Obrotro.CloudServices.Registry.Api.Models.Tags;

namespace Obrotro.CloudServices.Registry.Api
{
    /// <summary>
    ///     Communicates with the Registry service
    /// </summary>
    public sealed class RegistryClient : ServiceClient<RegistryClient>, IRegistryClient
    {
        private readonly ClientExWrapper<RegistryClient> _wrapper;

        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="uri">The Uri for the Registry service</param>
        public RegistryClient(string uri) : base(uri) => _wrapper = new ClientExWrapper<RegistryClient>(this);

        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="client">The HttpClient to use internally for requests</param>
        public RegistryClient(HttpClient client) : base(client) => _wrapper = new ClientExWrapper<RegistryClient>(this);

        /// <summary>
        ///     Create a Resource Location
        /// </summary>
        /// <param name="model">A <see cref="ResourceLocationModel" /> for the cluster to register</param>
        /// <param name="token">Cancellation token</param>
        /// <returns>A populated <see cref="ResourceLocationModel" /></returns>
        public async Task<ResourceLocationModel> Create(ResourceLocationModel model, CancellationToken token = default)
        {
            ThrowIfNull(model, nameof(model));

            var request = ServiceRequest.Post("resourcelocations")
                .WithBodyAsJson(model)
                .Build();
            // ValueNewIfNull makes an empty response yield a new ResourceLocationModel, not null.
            return await _wrapper.AsJson<ResourceLocationModel>(request, ReturnStyle.ValueNewIfNull, token).ConfigureAwait(false);
        }

        /// <summary>
        ///     For testing only - Create a Resource Location returning a HttpResponseMessage (to expose the HTTP status codes).
        /// </summary>
        internal async Task<HttpResponseMessage> CreateWithInvalidInput(ResourceLocationModel model, CancellationToken token = default)
        {
            // Unlike Create, there is no null check, so invalid or null models reach the service
            // and the raw response exposes its status code.
            var request = ServiceRequest.Post("resourcelocations")
                .WithBodyAsJson(model)
                .Build();
            // The HttpResponseMessage is returned unread, so the caller owns disposing it.
            return await ReturnRaw(request, token).ConfigureAwait(false);
        }

        /// <summary>
        ///     Delete a given Resourcelocation by Id
        /// </summary>
        /// <param name="id">The id of the Resourcelocation to delete</param>
        /// <param name="token">Cancellation token</param>
        /// <returns>Task - with no value</returns>
        public async Task DeleteResourceLocation(string id, CancellationToken token = default)
        {
            // An empty id would produce "resourcelocations/", which addresses the collection, so
            // it is rejected as well as null.
            ThrowIfNullOrEmpty(id, nameof(id));

            var request = ServiceRequest.Delete($"resourcelocations/{id}")
                .Build();
            await ReturnDiscard(request, token).ConfigureAwait(false);
        }

        /// <summary>
        ///     Updates the container with new state and leave the unspecified state as it is provided by the user.
        /// </summary>
        /// <param name="id">Unique identifier of the Resource Location to be updated</param>
        /// <param name="model">Model representing the changed properties</param>
        /// <param name="token">Cancellation token</param>
        /// <returns>
        ///     The updated <see cref="ResourceLocationModel" />
        /// </returns>
        public async Task<ResourceLocationModel> UpdateLocation(string id, ResourceLocationUpdateModel model, CancellationToken token = default)
        {
            // Neither id nor model is checked here, so a null id targets "resourcelocations/".
            var request = ServiceRequest.Put($"resourcelocations/{id}")
                .WithBodyAsJson(model)
                .Build();
            var result = await ReturnJson<ResourceLocationModel>(request, ReturnStyle.ExceptionWhenNotSuccessful, token).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        ///     Returns all Resource Locations
        /// </summary>
        /// <param name="token">Cancellation token</param>
        /// <returns>
        ///     A collection of Resource Locations <see cref="ResourceLocationsResultsModel" />
        /// </returns>
        public async Task<ResourceLocationsResultsModel> GetAllResourceLocations(CancellationToken token = default)
        {
            var request = ServiceRequest.Get("resourcelocations")
                .Build();
            var result = await ReturnJson<ResourceLocationsResultsModel>(request, ReturnStyle.ExceptionWhenNotSuccessful, token).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        ///     Gets a count Resource Locations.
        /// </summary>
        /// <param name="token">Cancellation token</param>
        /// <returns>A count of Resource Locations</returns>
        public async Task<ResourceLocationsCountResultsModel> GetResourceLocationsCount(CancellationToken token = default)
        {
            // Separate "resourcelocationscount" endpoint, not a sub-path of "resourcelocations".
            var request = ServiceRequest.Get("resourcelocationscount").Build();
            var result = await ReturnJson<ResourceLocationsCountResultsModel>(request, ReturnStyle.ExceptionWhenNotSuccessful, token).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        ///     Returns distinct <see cref="PlatformServicesModel" /> the Resource Locations are serving
        /// </summary>
        /// <param name="token">Cancellation token</param>
        /// <returns>
        ///     A collection of Resource Locations <see cref="PlatformServicesModel.Services" />
        /// </returns>
        public async Task<PlatformServicesModel> GetPlatformServices(CancellationToken token = default)
        {
            var request = ServiceRequest.Get("services")
                .Build();
            var result = await ReturnJson<PlatformServicesModel>(request, ReturnStyle.ExceptionWhenNotSuccessful, token).ConfigureAwait(false);
            return result;
        }


        /// <summary>
        ///     Gets a <see cref="FeatureCustomer" />
        /// </summary>
        /// <param name="id">The id of the resource</param>
        /// <param name="token">Cancellation token</param>
        /// <returns>
        ///     The requested <see cref="FeatureCustomer" />
        /// </returns>
        public async Task<FeatureCustomer> GetFeatureCustomer(string id, CancellationToken token = default)
        {
            // The id is not checked, so null produces "featurecustomer/".
            var request = ServiceRequest.Get($"featurecustomer/{id}").Build();
            var result = await ReturnJson<FeatureCustomer>(request, ReturnStyle.ExceptionWhenNotSuccessful, token).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        ///     Inserts or updates a feature customer resource
        /// </summary>
        /// <param name="id">The id of the resource</param>
        /// <param name="customerName">The name of the customer to upsert</param>
        /// <param name="model">The model of the feature customer update</param>
        /// <param name="token">Cancellation token</param>
        /// <returns>
        ///     OK or Created depending on whether the resource was inserted or updated
        /// </returns>
        public async Task UpsertFeatureCustomer(string id, string customerName, FeatureCustomerUpdateModel model, CancellationToken token = default)
        {
            // Both id and customerName are path segments; the response body is discarded, so
            // callers cannot tell insert from update.
            var request = ServiceRequest.Put($"featurecustomer/{id}/{customerName}")
                .WithBodyAsJson(model)
                .Build();
            await ReturnDiscard(request, token).ConfigureAwait(false);
        }

        /// <summary>
        ///     Create a Route
        /// </summary>
        /// <param name="model">A <see cref="RouteCreateModel" /> for the route</param>
        /// <param name="token">Cancellation token</param>
        /// <returns>A populated <see cref="RouteModel" /></returns>
        public async Task<RouteModel> CreateRoute(RouteCreateModel model, CancellationToken token = default)
        {
            ThrowIfNull(model, nameof(model));

            var request = ServiceRequest.Post("route")
                .WithBodyAsJson(model)
                .Build();
            return await _wrapper.AsJson<RouteModel>(request, ReturnStyle.ExceptionWhenNotSuccessful, token).ConfigureAwait(false);
        }

        /// <summary>
        ///     Gets a <see cref="RouteModel" />
        /// </summary>
        /// <param name="route">The route to retrieve</param>
        /// <param name="ignoreNotFound">True to return a new empty model if not found</param>
        /// <param name="token">Cancellation token</param>
        /// <returns>
        ///     The requested <see cref="RouteModel" />
        /// </returns>
        public async Task<RouteModel> GetRoute(string route, bool ignoreNotFound = false, CancellationToken token = default)
        {
            // The route is sent as a query value, not a path segment, so it may contain slashes.
            var request = ServiceRequest.Get("route")
                .WithQuery(nameof(route), route)
                .Build();
            // With ignoreNotFound set, a missing route yields an empty RouteModel rather than an
            // error.
            return await _wrapper.AsJson<RouteModel>(request,
                ignoreNotFound ? ReturnStyle.ValueNewIfNull : ReturnStyle.ExceptionWhenNotSuccessful,
                token).ConfigureAwait(false);
        }

        /// <summary>
        ///     Updates the route
        /// </summary>
        /// <param name="route">The route to update</param>
        /// <param name="model">The <see cref="RouteUpdateModel" /> of the route to update</param>
        /// <param name="token">Cancellation token</param>
        /// <returns>
        ///     The new <see cref="RouteModel" />
        /// </returns>
        public async Task<RouteModel> UpdateRoute(string route, RouteUpdateModel model, CancellationToken token = default)
        {
            var request = ServiceRequest.Put("route")
                .WithQuery(nameof(route), route)
                .WithBodyAsJson(model)
                .Build();
            return await _wrapper.AsJson<RouteModel>(request, ReturnStyle.ExceptionWhenNotSuccessful, token).ConfigureAwait(false);
        }

        /// <summary>
        ///     Deletes the route
        /// </summary>
        /// <param name="route">The route to delete</param>
        /// <param name="token">Cancellation token</param>
        /// <returns>
        ///     True if the route was deleted
        /// </returns>
        public async Task<bool> DeleteRoute(string route, CancellationToken token = default)
        {
            var request = ServiceRequest.Delete("route")
                .WithQuery(nameof(route), route)
                .Build();
            // The result is read as a plain value; the service decides whether a missing route
            // returns false.
            return await _wrapper.AsValue<bool>(request, token: token).ConfigureAwait(false);
        }

        /// <summary>
        ///     Creates a Tags that internally handle restricted object types.
        /// </summary>
        /// <param name="model">A <see cref="TagItemModel" /> </param>
        /// <param name="token">Cancellation token</param>
        /// <returns>
        ///     A tagged object
        /// </returns>
        public async Task<TaggedItem> TagRestrictedItem(TagItemModel model, CancellationToken token = default)
        {
            ThrowIfNull(model, nameof(model));

            var request = ServiceRequest.Post("tags/restricted")
                .WithBodyAsJson(model)
                .Build();
            // No ReturnStyle is passed, so the wrapper's default style applies to both tag
            // endpoints.
            return await _wrapper.AsJson<TaggedItem>(request, token: token).ConfigureAwait(false);
        }

        /// <summary>
        ///     Creates a Tags that internally handle unrestricted object types.
        /// </summary>
        /// <param name="model">A <see cref="TagItemModel" /> </param>
        /// <param name="token">Cancellation token</param>
        /// <returns>
        ///     A tagged object
        /// </returns>
        public async Task<TaggedItem> TagUnrestrictedItem(TagItemModel model, CancellationToken token = default)
        {
            ThrowIfNull(model, nameof(model));

            var request = ServiceRequest.Post("tags/unrestricted")
                .WithBodyAsJson(model)
                .Build();
            return await _wrapper.AsJson<TaggedItem>(request, token: token).ConfigureAwait(false);
        }

        /// <summary>
        ///     Returns all tagged items on <paramref name="tag" />
        /// </summary>
        /// <param name="tag">The tag to search for in tagged items</param>
        /// <param name="nextToken">Paging token for the query</param>
        /// <param name="take">Maximum number of results to return</param>
        /// <param name="token">Cancellation token</param>
        /// <returns>
        ///     A collection of tagged objects that contain <paramref name="tag" />
        /// </returns>
        public async Task<TaggedItemsSegment> GetTaggedItemsByTag(string tag, string nextToken, int take, CancellationToken token = default)
        {
            var builder = ServiceRequest.Get($"tags/tag/{tag}");
            // The token is added only when present, so the first page has no "token" parameter at
            // all.
            if (!string.IsNullOrEmpty(nextToken))
            {
                builder.WithQuery("token", nextToken);
            }

            // The take value is always sent, including zero or negative values, which are passed
            // through as given.
            var request = builder.WithQuery(nameof(take), take).Build();
            // DefaultWhenNotFound lets a tag with no items come back without an error.
            var result = await _wrapper.AsJson<TaggedItemsSegment>(request, ReturnStyle.DefaultWhenNotFound, token).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        ///     Returns all tagged items with the object id <paramref name="objectId" />
        /// </summary>
        /// <param name="objectId">The object id to search for in tagged items</param>
        /// <param name="nextToken">Paging token for the query</param>
        /// <param name="take">Maximum number of results to return</param>
        /// <param name="token">Cancellation token</param>
        /// <returns>
        ///     A collection of tagged objects that contain <paramref name="objectId" />
        /// </returns>
        public async Task<TaggedItemsSegment> GetTaggedItemsByObjectId(string objectId, string nextToken, int take, CancellationToken token = default)
        {
            var builder = ServiceRequest.Get($"tags/objectId/{objectId}");
            if (!string.IsNullOrEmpty(nextToken))
            {
                builder.WithQuery("token", nextToken);
            }

            var request = builder.WithQuery(nameof(take), take).Build();
            var result = await _wrapper.AsJson<TaggedItemsSegment>(request, ReturnStyle.DefaultWhenNotFound, token).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        ///     Gets a collection of tagged items
        /// </summary>
        /// <param name="nextToken">The token to use for paging</param>
        /// <param name="take">The number of results to return</param>
        /// <param name="token">Cancellation token</param>
        /// <returns>
        ///     The <see cref="TaggedItemsSegment.TaggedItems"/> and paging <see cref="TaggedItemsSegment.Token"/>
        /// </returns>
        public async Task<TaggedItemsSegment> GetAllTaggedItems(string nextToken, int take, CancellationToken token = default)
        {
            // Unlike the tag and object id queries, the token is added even when null or empty.
            var request = ServiceRequest.Get("tags")
                .WithQuery("token", nextToken)
                .WithQuery(nameof(take), take)
                .Build();

            var result = await _wrapper.AsJson<TaggedItemsSegment>(request, ReturnStyle.DefaultWhenNotFound, token).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        ///     Deletes the item with <paramref name="objectId" /> and <paramref name="tag" />
        /// </summary>
        /// <param name="objectId">The object id to search for</param>
        /// <param name="tag">The tag to search for</param>
        /// <param name="token">Cancellation token</param>
        /// <returns>
        ///     True if the tagged item was deleted
        /// </returns>
        public async Task<bool> DeleteTaggedItem(string objectId, string tag, CancellationToken token = default)
        {
            // The "objectId" query key is written literally because the parameter name and the
            // wire name must match exactly.
            var request = ServiceRequest.Delete("tags")
                .WithQuery("objectId", objectId)
                .WithQuery(nameof(tag), tag)
                .Build();
            return await _wrapper.AsValue<bool>(request, token: token).ConfigureAwait(false);
        }
    }
}
