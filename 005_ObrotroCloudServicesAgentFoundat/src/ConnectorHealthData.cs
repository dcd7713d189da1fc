/*
 * Fetches connector health data from a local named-pipe endpoint by forwarding one call through
 * the base class's InternalCall. The result comes back as an ErrorOr wrapping either the model or
 * an error from the provider.
 */
using System.ServiceModel.Channels;
using Obrotro.CloudServices.AgentFoundation.Common.Clients;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.OnPremiseContracts;
using Obrotro.CloudServices.AgentHub.ApiClient.HealthData;
using System.ServiceModel;

namespace Obrotro.CloudServices.AgentFoundation.OnPremiseCommon
{
    public sealed class ConnectorHealthData : ChannelCommunicationBase<IConnectorHealthDataProvider>, IConnectorHealthData
    {
        private const string ChannelUri = @"net.pipe://localhost/Foundation/HealthData";

        /// <summary>
        /// The optional channel factory lets tests substitute the pipe connection.
        /// </summary>
        public ConnectorHealthData(ILogContext logContext = null, IChannelFactory<IConnectorHealthDataProvider> channelFactory = null)
            : base(ChannelUri, logContext, channelFactory)
        {
        }

        public ErrorOr<ConnectorHealthDataModel> HealthData()
        {
            return InternalCall(() => Channel.HealthData());
        }
    }
}
