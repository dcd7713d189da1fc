/*
 * Declares a disposable client contract for resource locations. It lists them with paging or as a
 * whole result, and it reads, creates, updates and deletes one location by id. Update takes a
 * separate ResourceLocationUpdateModel.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AspNetCore.ApiClient;
using Obrotro.CloudServices.Registry.Api.Models;

namespace Obrotro.CloudServices.Registry.Api.Clients
{
    public interface IRegistryLocationsClient : IDisposable
    {
        /// <summary>
        /// The take and nextToken arguments page the query and both have defaults, so a caller may
        /// omit them.
        /// </summary>
        Task<ResourceLocationsQueryResult> GetAllResourceLocations(int take = 0, string nextToken = "", CancellationToken token = default);
        Task<ResourceLocationsResultsModel> GetResourceLocations(CancellationToken token = default);
        Task<ResourceLocationModel> GetResourceLocation(string id, CancellationToken token = default);
        Task<ResourceLocationModel> CreateResourceLocation(ResourceLocationModel model, CancellationToken token = default);
        Task<ResourceLocationModel> UpdateResourceLocation(string id, ResourceLocationUpdateModel model, CancellationToken token = default);
        Task<bool> DeleteResourceLocation(string id, CancellationToken token = default);
    }
}
