using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AspNetCore.ApiClient;
using Obrotro.CloudServices.Registry.Api.ChangeEvents;
using Obrotro.CloudServices.Registry.Api.Subscriptions;

namespace Obrotro.CloudServices.Registry.Api
{
    /// <summary>
    ///     Communicates with the Change Events endpoint of the Registry service
    /// </summary>
    public sealed class RegistryChangeEventsClient : ServiceClient<RegistryChangeEventsClient>, IRegistryChangeEventsClient
    {
        /// <summary>
        /// Relative path, resolved against the base address given to the constructor, so it carries
        /// no leading slash.
        /// </summary>
        private const string ChangeEventsPath = "changeevents";
        /// <summary>
        /// Both constructors build this wrapper around the client, so every call below goes through
        /// the same response handling.
        /// </summary>
        private readonly ClientExWrapper<RegistryChangeEventsClient> _wrapper;

        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="uri">The Uri for the Registry service</param>
        public RegistryChangeEventsClient(string uri) : base(uri) => _wrapper = new ClientExWrapper<RegistryChangeEventsClient>(this);

        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="client">The HttpClient to use internally for requests</param>
        public RegistryChangeEventsClient(HttpClient client) : base(client) => _wrapper = new ClientExWrapper<RegistryChangeEventsClient>(this);

        /// <summary>
        ///     Publish change events to Change Events
        /// </summary>
        /// <param name="model">A change event to publish</param>
        /// <param name="token">Cancellation token</param>
        /// <returns>Task - with no value</returns>
        public async Task PublishChangeEvent(ChangeEventsModel model, CancellationToken token = default)
        {
            // The null check runs before the request is built, so a missing model never reaches
            // the serializer or the network.
            ThrowIfNull(model, nameof(model));

            var request = ServiceRequest.Post(ChangeEventsPath)
                .WithBodyAsJson(model)
                .Build();
            // The response body is discarded, so the caller only learns of failure through
            // whatever the wrapper raises.
            await _wrapper.AsDiscard(request, token).ConfigureAwait(false);
        }

        /// <summary>
        ///     Publish change events to Change Events
        /// </summary>
        /// <param name="model">A change event to publish</param>
        /// <param name="token">Cancellation token</param>
        /// <returns>Task - with no value</returns>
        public Task PublishChangeEvent(FeedsChangeEventModel model, CancellationToken token = default)
            => PublishChangeEvent(model as ChangeEventsModel, token);

        /// <summary>
        ///     Retrieve the object types which support change events
        /// </summary>
        /// <param name="token">Cancellation token</param>
        /// <returns>A list of all object types which support change events</returns>
        public async Task<ChangeEventsObjectTypesResult> GetObjectTypes(CancellationToken token = default)
        {
            // The object types are served under the change events path, so this URL is
            // "changeevents/objecttypes".
            var request = ServiceRequest.Get($"{ChangeEventsPath}/objecttypes")
                .Build();
            var result = await _wrapper.AsJson<ChangeEventsObjectTypesResult>(request, ReturnStyle.ExceptionWhenNotSuccessful, token).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        ///     Retrieves a service configured change event publish settings
        /// </summary>
        /// <param name="token">Cancellation token</param>
        /// <returns>
        ///     Returns a <see cref="PublishSettingsModel" />
        /// </returns>
        public async Task<PublishSettingsModel> GetPublishSettings(CancellationToken token = default)
        {
            var request = ServiceRequest.Get($"{ChangeEventsPath}/settings")
                .Build();

            // DefaultWhenNotFound tolerates a not-found reply, for a service with no configured
            // publish settings, unlike the Value style used for object types.
            var result = await _wrapper.AsJson<PublishSettingsModel>(request, ReturnStyle.DefaultWhenNotFound, token).ConfigureAwait(false);

            return result;
        }
    }
}
