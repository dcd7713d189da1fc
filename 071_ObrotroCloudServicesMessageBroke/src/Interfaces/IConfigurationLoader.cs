/*
 * Asynchronously produces an agent configuration and takes a cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.Agent;

namespace Obrotro.CloudServices.MessageBroker.Interfaces
{
    public interface IConfigurationLoader
    {
        Task<AgentConfiguration> Configure(CancellationToken cancellation);
    }
}
