/*
 * Handles a request to recreate a service host for a named endpoint. RecreateServiceHost accepts
 * either a short name or the full path, compared without regard to case. It maps the name to one
 * of six fixed paths and passes that path to the injected endpoint host. A bad name or an
 * exception from the host returns a result with Status false instead of throwing.
 */
using System;
using System.ServiceModel;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.OnPremiseContracts;
using Obrotro.CloudServices.AgentWatchDog.Wcf;

namespace Obrotro.CloudServices.AgentWatchDog.Contracts
{
    using Obrotro.CloudServices.AgentFoundation.OnPremiseContracts.Models;

    [ErrorHandlingBehavior]
    public sealed class RecoveryChannelProvider : IRecoveryChannelProvider
    {
        private readonly ILogContext _logContext;
        private readonly IServiceEndpointHost _serviceEndpointHost;

        private const string GetCloudConfiguration = "Foundation/GetCloudConfiguration";
        private const string Recovery = "Foundation/Recovery";
        private const string Ping = "Foundation/Ping";
        private const string Messaging = "AgentWatchDog/Messaging";
        private const string Unregister = "AgentWatchDog/Unregister";
        private const string ConnectivityCheck = "AgentWatchDog/ConnectivityCheck";

        public RecoveryChannelProvider(IServiceEndpointHost serviceEndpointHost, ILogContext logContext)
        {
            _serviceEndpointHost = serviceEndpointHost;
            _logContext = logContext;
        }

        public async Task<RecreateServiceHostResult> RecreateServiceHost(string servicePath)
        {
            // The default result for every failure path; only the endpoint host's own result
            // replaces it.
            var result = new RecreateServiceHostResult()
            {
                ServicePath = servicePath,
                Status = false
            };

            // Checked before the log transaction starts, so an empty path is logged outside the
            // transaction.
            if (String.IsNullOrEmpty(servicePath))
            {
                _logContext.Log.Error("Invalid service path=" + servicePath);
                result.Message = "Invalid service path";
                return result;
            }

            using (_logContext.Transaction.Start())
            {
                // For example, "PING" and "foundation/ping" both become Foundation/Ping, while
                // "Foundation" alone matches no branch.
                if (servicePath.ToLowerInvariant().Equals("cloudconfiguration") ||
                    servicePath.ToLowerInvariant().Equals(GetCloudConfiguration.ToLowerInvariant()))
                {
                    servicePath = GetCloudConfiguration;
                }
                else if (servicePath.ToLowerInvariant().Equals("recovery") ||
                        servicePath.ToLowerInvariant().Equals(Recovery.ToLowerInvariant()))
                {
                    servicePath = Recovery;
                }
                else if (servicePath.ToLowerInvariant().Equals("ping") ||
                        servicePath.ToLowerInvariant().Equals(Ping.ToLowerInvariant()))
                {
                    servicePath = Ping;
                }
                else if (servicePath.ToLowerInvariant().Equals("messaging") ||
                         servicePath.ToLowerInvariant().Equals(Messaging.ToLowerInvariant()))
                {
                    servicePath = Messaging;
                }
                else if (servicePath.ToLowerInvariant().Equals("unregister") ||
                         servicePath.ToLowerInvariant().Equals(Unregister.ToLowerInvariant()))
                {
                    servicePath = Unregister;
                }
                else if (servicePath.ToLowerInvariant().Equals("connectivitycheck") ||
                         servicePath.ToLowerInvariant().Equals(ConnectivityCheck.ToLowerInvariant()))
                {
                    servicePath = ConnectivityCheck;
                }
                else
                {
                    // Unknown names never reach the endpoint host.
                    _logContext.Log.Error("Invalid service path=" + servicePath);
                    result.Message = "Invalid service path";
                    return result;
                }

                _logContext.Log.Information("Request received by AgentWatchDog for service path=" + servicePath);

                try
                {
                    // Awaited inside the using block, so the log transaction stays open until host
                    // creation finishes.
                    return await _serviceEndpointHost.CreateServiceHostAsync(servicePath).ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    // Logged at Information level, and the result returned below carries no
                    // message.
                    _logContext.Log.Information("ExceptionMessage=" + e.Message + " Exception=" + e.StackTrace);
                }

                return result;
            }
        }
    }
}
