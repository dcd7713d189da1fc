/*
 * Declares a disposable client contract for preferences. It sets, reads and deletes a flag for
 * whether the global tour was viewed, and does the same for a DefaultDomain value. No member takes
 * a user or customer id.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AspNetCore.ApiClient;
using Obrotro.CloudServices.Registry.Api.Models;

namespace Obrotro.CloudServices.Registry.Api.Clients
{
    public interface IRegistryPreferencesClient : IDisposable
    {
        Task SetHasViewedGlobalTour(CancellationToken token = default(CancellationToken));
        Task<bool> GetHasViewedGlobalTour(CancellationToken token = default(CancellationToken));
        Task DeleteHasViewedGlobalTour(CancellationToken token = default(CancellationToken));

        Task SetDefaultDomain(DefaultDomain domain, CancellationToken token = default(CancellationToken));
        Task<DefaultDomain> GetDefaultDomain(CancellationToken token = default(CancellationToken));
        /// <summary>
        /// The two DeleteDefaultDomain overloads differ only in whether a DefaultDomain is
        /// supplied.
        /// </summary>
        Task DeleteDefaultDomain(DefaultDomain domain, CancellationToken token = default(CancellationToken));
        Task DeleteDefaultDomain(CancellationToken token = default(CancellationToken));
    }
}
