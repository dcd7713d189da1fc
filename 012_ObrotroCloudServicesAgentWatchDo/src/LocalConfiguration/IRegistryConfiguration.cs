/*
 * Applies configuration information received from the server locally and reports the outcome as an
 * edge server message status.
 */
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentHub.ApiClient.Messaging;

namespace Obrotro.CloudServices.AgentWatchDog.LocalConfiguration
{
    public interface IRegistryConfiguration
    {
        Task<EdgeServerMessageStatus> Configure(ConfigurationInformation configurationInformation, CancellationToken cancellationToken);
    }
}
