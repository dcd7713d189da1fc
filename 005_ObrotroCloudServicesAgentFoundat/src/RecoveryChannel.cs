/*
 * Asks a local named-pipe recovery endpoint to recreate a service host for a given path,
 * forwarding one asynchronous call through the base class's InternalCall.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Clients;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.OnPremiseContracts;
using Obrotro.CloudServices.AgentFoundation.OnPremiseContracts.Models;
using System.ServiceModel.Channels;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.AgentFoundation.OnPremiseCommon
{
    public sealed class RecoveryChannel : ChannelCommunicationBase<IRecoveryChannelProvider>, IRecoveryChannel
    {
        private const string ChannelUri = @"net.pipe://localhost/Foundation/Recovery";

        /// <summary>
        /// The parameterless form passes null for both the log context and the channel factory.
        /// </summary>
        public RecoveryChannel():this(null, null)
        {
        }

        public RecoveryChannel(ILogContext logContext, IChannelFactory<IRecoveryChannelProvider> channelFactory)
            :base(ChannelUri, logContext, channelFactory)
        {
        }

        /// <summary>
        /// The servicePath is sent unchanged, and the returned task completes with the endpoint's
        /// recreate result.
        /// </summary>
        public Task<RecreateServiceHostResult> RecreateServiceHost(string servicePath)
        {
            return InternalCall(() => Channel.RecreateServiceHost(servicePath));
        }
    }
}
