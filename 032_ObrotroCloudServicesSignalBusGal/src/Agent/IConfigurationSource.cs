using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.Agent
{
    /// <summary>
    /// One place settings are read from (registry, agent foundation); it adds what it finds to the
    /// configuration.
    /// </summary>
    public interface IConfigurationSource
    {
        Task Configure(AgentConfiguration configuration, CancellationToken cancel);
    }
}
