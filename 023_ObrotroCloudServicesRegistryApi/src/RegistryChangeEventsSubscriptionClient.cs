using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AspNetCore.ApiClient;
using Obrotro.CloudServices.Registry.Api.Subscriptions;

namespace Obrotro.CloudServices.Registry.Api
{
    /// <summary>
    ///     Communicates with the Change Events Subscription endpoint of the Registry service
    /// </summary>
    public sealed class RegistryChangeEventsSubscriptionClient : ServiceClient<RegistryChangeEventsSubscriptionClient>, IRegistryChangeEventsSubscriptionClient
    {
        private const string ChangeEventsPath = "changeevents";
        /// <summary>
        /// Built from ChangeEventsPath, so every subscription route here starts with
        /// "changeevents/subscription".
        /// </summary>
        private const string SubscriptionPath = ChangeEventsPath + "/subscription";

        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="uri">The Uri for the Registry service</param>
        public RegistryChangeEventsSubscriptionClient(string uri) : base(uri)
        {
        }

        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="client">The HttpClient to use internally for requests</param>
        public RegistryChangeEventsSubscriptionClient(HttpClient client) : base(client)
        {
        }

        /// <summary>
        ///     Create the Change Events subscription
        /// </summary>
        /// <param name="model">The subscription create model</param>
        /// <param name="token">Cancellation token</param>
        /// <returns>The created Subscription</returns>
        public async Task<SubscriptionModel> CreateChangeEventSubscription(SubscriptionCreateModel model, CancellationToken token = default)
        {
            ThrowIfNull(model, nameof(model));

            var request = ServiceRequest.Post($"{SubscriptionPath}")
                .WithBodyAsJson(model)
                .Build();
            // The "?? new" below still covers a null result, so callers never receive null from
            // this method.
            var result = await ReturnJson<SubscriptionModel>(request, ReturnStyle.ValueNewIfNull, token).ConfigureAwait(false);
            return result ?? new SubscriptionModel();
        }

        /// <summary>
        ///     Update a Change Events subscription
        /// </summary>
        /// <param name="name">The name of the subscription to update</param>
        /// <param name="model">The subscription update model</param>
        /// <param name="token">Cancellation token</param>
        /// <returns>the updated subscription</returns>
        public async Task<SubscriptionModel> UpdateChangeEventSubscription(string name, SubscriptionUpdateModel model, CancellationToken token = default)
        {
            ThrowIfNull(model, nameof(model));

            // The name goes into the path as given, with no null check, so a null name yields a
            // URL ending in "subscription/".
            var request = ServiceRequest.Put($"{SubscriptionPath}/{name}")
                .WithBodyAsJson(model)
                .Build();
            var result = await ReturnJson<SubscriptionModel>(request, ReturnStyle.ValueNewIfNull, token).ConfigureAwait(false);

            return result ?? new SubscriptionModel();
        }

        /// <summary>
        ///     update the state of a Change Events subscription
        /// </summary>
        /// <param name="name">The name of the subscription whose state is to be updated</param>
        /// <param name="model">The subscription update state model</param>
        /// <param name="token">Cancellation token</param>
        /// <returns>the updated subscription</returns>
        public async Task<SubscriptionModel> UpdateChangeEventSubscriptionState(string name, SubscriptionUpdateStateModel model, CancellationToken token = default)
        {
            ThrowIfNull(model, nameof(model));

            // This hits the "/state" sub-resource, keeping state changes apart from the full
            // update above.
            var request = ServiceRequest.Put($"{SubscriptionPath}/{name}/state")
                .WithBodyAsJson(model)
                .Build();
            var result = await ReturnJson<SubscriptionModel>(request, ReturnStyle.ValueNewIfNull, token).ConfigureAwait(false);

            return result ?? new SubscriptionModel();
        }

        /// <summary>
        ///     Retrieve a given Change Events subscription
        /// </summary>
        /// <param name="name">The name of the subscription to return</param>
        /// <param name="token">Cancellation token</param>
        /// <returns>The subscription</returns>
        public async Task<SubscriptionModel> GetChangeEventSubscription(string name, CancellationToken token = default)
        {
            ThrowIfNull(name, nameof(name));

            var request = ServiceRequest.Get($"{SubscriptionPath}/{name}")
                .Build();
            // A missing or null body comes back as an empty SubscriptionModel, not null, so
            // callers should not test for null to detect absence; use SubscriptionExists instead.
            var result = await ReturnJson<SubscriptionModel>(request, ReturnStyle.ValueNewIfNull, token).ConfigureAwait(false);

            return result ?? new SubscriptionModel();
        }


        /// <summary>
        ///     Returns a value indicating whether a subscription by the given <paramref name="name" /> exists
        /// </summary>
        /// <param name="name">The name of the subscription</param>
        /// <param name="token">Cancellation token</param>
        /// <returns>True if the subscription exists; False otherwise</returns>
        public async Task<bool> SubscriptionExists(string name, CancellationToken token = default)
        {
            ThrowIfNull(name, nameof(name));

            // The "exists" segment comes before the name, so a subscription named "exists" cannot
            // clash with this route.
            var request = ServiceRequest.Get($"{SubscriptionPath}/exists/{name}")
                .Build();
            var result = await ReturnAs<bool>(request, ReturnStyle.ExceptionWhenNotSuccessful, token).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        ///     Delete a Change Events subscription
        /// </summary>
        /// <param name="name">The name of the subscription to delete</param>
        /// <param name="token">Cancellation token</param>
        /// <returns>True if the deletion was executed; False if the subscription doesn't exist</returns>
        public async Task<bool> DeleteChangeEventSubscription(string name, CancellationToken token = default)
        {
            ThrowIfNull(name, nameof(name));

            var request = ServiceRequest.Delete($"{SubscriptionPath}/{name}")
                .Build();
            // The boolean comes straight from the response body, so false is whatever the service
            // returns for an unknown name.
            var result = await ReturnAs<bool>(request, ReturnStyle.ExceptionWhenNotSuccessful, token).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        ///     Retrieve the supported change event types
        /// </summary>
        /// <param name="token">Cancellation token</param>
        /// <returns>A list of all object types and operation types</returns>
        public async Task<ChangeEventsObjectTypesResult> GetObjectTypes(CancellationToken token = default)
        {
            // Same request as RegistryChangeEventsClient.GetObjectTypes, but it goes through the
            // base ReturnJson because this class holds no wrapper.
            var request = ServiceRequest.Get($"{ChangeEventsPath}/objecttypes")
                .Build();
            var result = await ReturnJson<ChangeEventsObjectTypesResult>(request, ReturnStyle.ExceptionWhenNotSuccessful, token).ConfigureAwait(false);
            return result;
        }
    }
}
