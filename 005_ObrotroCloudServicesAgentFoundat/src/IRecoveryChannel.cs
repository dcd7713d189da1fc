/*
 * A disposable channel that asynchronously requests recreation of the service host at a given path
 * and returns the result.
 */
using System;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.OnPremiseContracts.Models;

namespace Obrotro.CloudServices.AgentFoundation.OnPremiseCommon
{
    public interface IRecoveryChannel : IDisposable
    {
        Task<RecreateServiceHostResult> RecreateServiceHost(string servicePath);
    }
}
