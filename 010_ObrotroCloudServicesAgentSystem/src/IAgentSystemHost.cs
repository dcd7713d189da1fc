using Obrotro.CloudServices.AgentFoundation.Common.Models;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Obrotro.CloudServices.AgentSystem.Logging.Etw;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.AgentSystem
{
    /// <summary>
    /// The service logic of the agent system: the privileged endpoints and the jobs that run beside them.
    /// InitializeProperties must run before the other members.
    /// </summary>
    public interface IAgentSystemHost : IDisposable
    {
        void InitializeProperties(CancellationTokenSource cancellationTokenSource, ILogContext logContext = null, IEtwLogManager etwLogManager = null, ISettings settings = null);

        Task StartAsync(AgentSystemHost.AgentSystemMode mode);

        void Stop();

        void Stop(TimeSpan timeout);

        /// <summary>
        /// Closes and opens again the endpoint on the given path, e.g. "AgentSystem/Secret".
        /// </summary>
        Task<RecreateServiceHostResult> CreateServiceHostAsync(string servicePath);
    }
}
