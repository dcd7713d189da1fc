/*
 * Declares a disposable client contract whose one call reads PlatformServicesModel.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.Registry.Api.Models;

namespace Obrotro.CloudServices.Registry.Api.Clients
{
    public interface IRegistryServicesClient : IDisposable
    {
        Task<PlatformServicesModel> GetService(CancellationToken token = default);
    }
}
