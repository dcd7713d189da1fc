/*
 * Reads the registry's platform service description with a single GET of the services path,
 * deserialized as PlatformServicesModel through the ServiceClient base's ReturnJson.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AspNetCore.ApiClient;
using Obrotro.CloudServices.Registry.Api.Models;

namespace Obrotro.CloudServices.Registry.Api.Clients
{
    public class RegistryServicesClient : ServiceClient<RegistryServicesClient>, IRegistryServicesClient
    {
        public RegistryServicesClient(string uri)
            : base(uri)
        { }

        public RegistryServicesClient(HttpClient client)
            : base(client)
        { }

        public async Task<PlatformServicesModel> GetService(CancellationToken token = default)
        {
            // The path is written as a literal here, since this class has no path constant.
            var request = ServiceRequest.Get("services").Build();
            var result = await ReturnJson<PlatformServicesModel>(request, ReturnStyle.ExceptionWhenNotSuccessful, token).ConfigureAwait(false);
            return result;
        }
    }
}
