/*
 * Declares the disposable recovery client and a factory that builds one from a log context. Its
 * restart and service-host recreation operations match IRecoveryCmdProvider.
 */
using System;
using System.ServiceModel;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Models;

namespace Obrotro.CloudServices.AgentFoundation.Common.Clients
{
    public interface IRecoveryClientFactory
    {
        IRecoveryCmdClient Create(ILogContext logContext);
    }

    public interface IRecoveryCmdClient : IDisposable
    {
        CommunicationState CommunicationState { get; }
        int RestartCommand(string message, int secondsBeforeRestart);
        Task<RecreateServiceHostResult> RecreateServiceHost(string servicePath);
    }
}
