/*
 * Exposes identity, authentication, signal bus and timing settings, which a refresh taking a
 * logger and an optional loader brings up to date.
 */
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;

namespace Obrotro.CloudServices.MessageBroker.Interfaces
{
    public interface IConfigurationManager
    {
        /// <summary>
        /// The loader defaults to null, so callers may omit it.
        /// </summary>
        Task RefreshConfigurationAsync(CancellationToken cancellation, ILogger logger, IConfigurationLoader configurationLoader = null);
        string EdgeServerId { get; }
        string CustomerId { get; }
        string ServiceName { get; }
        string SigningKey { get; }
        string SignalBusUri { get; }
        int ClientMessageTimeoutSeconds { get; }
        int ConnectUrlPollingIntervalMinutes { get; }
        int ReconnectExtraJitterInSeconds { get; }

    }
}
