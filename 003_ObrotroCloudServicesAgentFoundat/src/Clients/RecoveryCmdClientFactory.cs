/*
 * Each Create call returns a new RecoveryCmdClient bound to the given log context.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Logging;

namespace Obrotro.CloudServices.AgentFoundation.Common.Clients
{
    public class RecoveryCmdClientFactory : IRecoveryClientFactory
    {
        public IRecoveryCmdClient Create(ILogContext logContext) => new RecoveryCmdClient(logContext);
    }
}
