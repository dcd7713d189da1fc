/*
 * Client for the agent's RecoveryCmd named-pipe service, which offers a restart and the recreation
 * of a service host. Both methods forward their arguments to the base class's Channel through
 * InternalCall. The constructors chain down to the base, passing null for a log context or channel
 * factory the caller did not give.
 */
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.Contracts;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Models;
using System.ServiceModel.Channels;

namespace Obrotro.CloudServices.AgentFoundation.Common.Clients
{
    public sealed class RecoveryCmdClient : ChannelCommunicationBase<IRecoveryCmdProvider>, IRecoveryCmdClient
    {
        private const string EndpointPath = "net.pipe://localhost/AgentSystem/RecoveryCmd";
        public RecoveryCmdClient()
            : this(null)
        {
        }

        public RecoveryCmdClient(ILogContext logContext)
            : this(logContext, null)
        {
        }

        public RecoveryCmdClient(ILogContext logContext, IChannelFactory<IRecoveryCmdProvider> channelFactory)
            : base(EndpointPath, logContext, channelFactory)
        {
        }

        public int RestartCommand(string message, int secondsBeforeRestart)
        {
            return InternalCall(() => Channel.RestartCommand(message, secondsBeforeRestart));
        }

        public Task<RecreateServiceHostResult> RecreateServiceHost(string servicePath)
        {
            // The Task returned by the channel is passed back without being awaited here.
            return InternalCall(() => Channel.RecreateServiceHost(servicePath));
        }
    }
}
