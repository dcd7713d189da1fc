/*
 * Each Create call builds a separate PrivilegedCmdClient over the PrivilegedCmd pipe, bound to the
 * given log context.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Logging;

namespace Obrotro.CloudServices.AgentFoundation.Common.Clients
{
    public class PrivilegedCmdClientFactory : IPrivilegedCmdClientFactory
    {
        public IPrivilegedCmdClient Create(ILogContext logContext)
        {
            return new PrivilegedCmdClient(logContext);
        }
    }
}
