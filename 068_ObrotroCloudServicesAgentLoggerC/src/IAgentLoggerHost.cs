using System;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.AgentLogger.Core
{
    /// <summary>
    /// Host of the logging agent's background work.
    /// </summary>
    public interface IAgentLoggerHost : IDisposable
    {
        /// <summary> To start the cancellation token should be recreated </summary>
        Task StartAsync();

        /// <summary> Stops gracefully </summary>
        void Stop();

        /// <summary> Stops within the timeout (causing all tasks to correctly dispose themselves) </summary>
        void Stop(TimeSpan timeout);
    }
}
