/*
 * Declares a disposable client contract for releases: a single release read, a query by
 * CustomersReleaseModel, and a read of current releases.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.Registry.Api.Models;

namespace Obrotro.CloudServices.Registry.Api.Clients
{
    public interface IRegistryReleasesClient : IDisposable
    {
        Task<GetReleaseResultModel> GetRelease(CancellationToken token = default);
        Task<CustomersReleaseResultModel> GetReleases(CustomersReleaseModel model, CancellationToken token = default);
        Task<GetCurrentReleaseResultModel> GetCurrentReleases(CancellationToken token = default);
    }
}
