/*
 * Reads cloud configuration values from a local named-pipe endpoint: connection strings,
 * identifiers, signing data, flags and a timeout. Each public method forwards one call on the base
 * class's Channel through its InternalCall, with nothing cached here, so every call is a fresh
 * round trip and returns whatever the endpoint answers. Values can therefore change between calls
 * if the providing service changes them.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Clients;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.OnPremiseContracts;
using System.ServiceModel.Channels;

namespace Obrotro.CloudServices.AgentFoundation.OnPremiseCommon
{
    public sealed class CloudConfiguration : ChannelCommunicationBase<ICloudConfigurationProvider>, ICloudConfiguration
    {
        /// <summary>
        /// Pipe address handed to the base class, which owns the channel built on it.
        /// </summary>
        private const string ChannelUri = @"net.pipe://localhost/Foundation/GetCloudConfiguration";

        /// <summary>
        /// Both arguments are optional and passed to the base unchanged, so a test can inject a
        /// channel factory.
        /// </summary>
        public CloudConfiguration(ILogContext logContext = null, IChannelFactory<ICloudConfigurationProvider> channelFactory = null)
        : base(CloudConfiguration.ChannelUri, logContext, channelFactory)
        {
        }

        public bool IsEnabled()
        {
            return InternalCall<bool>(() => { return Channel.IsEnabled(); });
        }

        public string GetServiceBusConnectionString()
        {
            return InternalCall<string>(() => { return Channel.GetServiceBusConnectionString(); });
        }

        public string GetSignalBusConnectionString()
        {
            return InternalCall<string>(() => { return Channel.GetSignalBusConnectionString(); });
        }
        public bool IsMessageBrokerEnabled()
        {
            return InternalCall<bool>(() => { return Channel.IsMessageBrokerEnabled(); });
        }

        /// <summary>
        /// The caller's serviceAddress is sent as it is and the endpoint decides what address to
        /// return for it.
        /// </summary>
        public string GetServiceAddress(string serviceAddress)
        {
            return InternalCall<string>(() => { return Channel.GetServiceAddress(serviceAddress); });
        }

        public string GetEdgeServerId()
        {
            return InternalCall<string>(() => { return Channel.GetEdgeServerId(); });
        }

        public string GetResourceLocationId()
        {
            return InternalCall<string>(() => { return Channel.GetResourceLocationId(); });
        }

        public string GetEdgeServerVersion()
        {
            return InternalCall<string>(() => { return Channel.GetEdgeServerVersion(); });
        }

        public string GetRegisteredServiceName()
        {
            return InternalCall<string>(() => { return Channel.GetRegisteredServiceName(); });
        }

        public string GetSigningKey()
        {
            // Signing methods return strings as produced by the endpoint; nothing is decoded or
            // checked here.
            return InternalCall(() => Channel.GetSigningKey());
        }

        public string GetServiceKeySigningAlgorithm()
        {
            return InternalCall(() => Channel.GetServiceKeySigningAlgorithm());
        }

        public string GetSignedKey(string url)
        {
            // The url argument is forwarded unchanged to obtain the signed value for it.
            return InternalCall(() => Channel.GetSignedKey(url));
        }

        public string GetCustomerName()
        {
            return InternalCall<string>(() => { return Channel.GetCustomerName(); });
        }

        public string GetCustomerOrgId()
        {
            return InternalCall<string>(() => { return Channel.GetCustomerOrgId(); });
        }

        public string GetServiceProfileName()
        {
            return InternalCall<string>(() => { return Channel.GetServiceProfileName(); });
        }
        public bool IsInMaintenance()
        {
            // Asks the remote endpoint, unlike ConnectorStatus.InMaintenance, which reads local
            // settings.
            return InternalCall<bool>(() => { return Channel.IsInMaintenance(); });
        }

        public string GetLogQueueConnectionString()
        {
            return InternalCall(() => Channel.GetLogQueueConnectionString());
        }

        public string GetLogQueueName()
        {
            return InternalCall(() => Channel.GetLogQueueName());
        }
        public int NetBiosQueryTimeout()
        {
            // Returns the endpoint's integer as it is; no unit or range is applied on this side.
            return InternalCall(() => Channel.NetBiosQueryTimeout());
        }  

    }
}
