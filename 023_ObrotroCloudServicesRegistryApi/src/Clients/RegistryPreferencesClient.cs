/*
 * Calls the registry's preferences endpoints: a flag for whether the global tour was viewed, and a
 * default domain, each with set, get and delete. Every method builds a ServiceRequest on a path
 * under preferences, hands it to a ServiceClient helper and awaits it with ConfigureAwait(false).
 * Set and delete calls discard the response, and the two reads deserialize it. No path carries a
 * user or customer id.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AspNetCore.ApiClient;
using Obrotro.CloudServices.Registry.Api.Models;

namespace Obrotro.CloudServices.Registry.Api.Clients
{
    public sealed class RegistryPreferencesClient : ServiceClient<RegistryPreferencesClient>, IRegistryPreferencesClient
    {
        /// <summary>
        /// This prefix is shared by every request path in this class, giving
        /// preferences/HasViewedGlobalTour and preferences/DefaultDomain.
        /// </summary>
        private const string PreferencesPath = "preferences";

        public RegistryPreferencesClient(string uri)
            : base(uri)
        { }

        public RegistryPreferencesClient(HttpClient client)
            : base(client)
        { }

        public async Task SetHasViewedGlobalTour(CancellationToken token = default(CancellationToken))
        {
            var request = ServiceRequest.Put($"{PreferencesPath}/HasViewedGlobalTour").Build();
            // ConfigureAwait(false) keeps the continuation off the caller's synchronization
            // context, so a caller that blocks on the task does not deadlock on that context.
            await ReturnDiscard(request, token).ConfigureAwait(false);
        }

        public async Task<bool> GetHasViewedGlobalTour(CancellationToken token = default(CancellationToken))
        {
            var request = ServiceRequest.Get($"{PreferencesPath}/HasViewedGlobalTour").Build();
            // The flag is read with ReturnAs<bool>, whereas the domain read below uses ReturnJson;
            // both pass ReturnStyle.ExceptionWhenNotSuccessful.
            return await ReturnAs<bool>(request, ReturnStyle.ExceptionWhenNotSuccessful, token).ConfigureAwait(false);
        }

        public async Task DeleteHasViewedGlobalTour(CancellationToken token = default(CancellationToken))
        {
            var request = ServiceRequest.Delete($"{PreferencesPath}/HasViewedGlobalTour").Build();
            await ReturnDiscard(request, token).ConfigureAwait(false);
        }

        public async Task SetDefaultDomain(DefaultDomain domain, CancellationToken token = default(CancellationToken))
        {
            // The domain goes out as the JSON body of a PUT to the same path that the get and both
            // deletes use.
            var request = ServiceRequest.Put($"{PreferencesPath}/DefaultDomain").WithBodyAsJson(domain).Build();
            await ReturnDiscard(request, token).ConfigureAwait(false);
        }

        public async Task<DefaultDomain> GetDefaultDomain(CancellationToken token = default(CancellationToken))
        {
            var request = ServiceRequest.Get($"{PreferencesPath}/DefaultDomain").Build();
            var result = await ReturnJson<DefaultDomain>(request, ReturnStyle.ExceptionWhenNotSuccessful, token).ConfigureAwait(false);
            return result;
        }

        public async Task DeleteDefaultDomain(DefaultDomain domain, CancellationToken token = default(CancellationToken))
        {
            // This overload sends the domain as a JSON body on the DELETE. The overload below
            // sends the same DELETE with no body.
            var request = ServiceRequest.Delete($"{PreferencesPath}/DefaultDomain").WithBodyAsJson(domain).Build();
            await ReturnDiscard(request, token).ConfigureAwait(false);
        }

        public async Task DeleteDefaultDomain(CancellationToken token = default(CancellationToken))
        {
            var request = ServiceRequest.Delete($"{PreferencesPath}/DefaultDomain").Build();
            await ReturnDiscard(request, token).ConfigureAwait(false);
        }
    }
}
