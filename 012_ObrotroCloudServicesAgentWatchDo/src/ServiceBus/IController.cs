/*
 * Hosts one service endpoint asynchronously and closes it within a timeout; exposes connection
 * state, whether and which endpoints to monitor, the hosted service object and its path.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.AgentWatchDog.ServiceBus
{
    public interface IController
    {
        Task HostEndpointAsync(CancellationToken cancellation);
        void CloseEndpoint(TimeSpan timeout);
        bool IsConnected { get; }
        bool ShouldMonitor { get; }
        IEnumerable<string> MonitoringEndpoints { get; }
        object HostedService { get; }
        string ServicePath { get; }
    }
}
