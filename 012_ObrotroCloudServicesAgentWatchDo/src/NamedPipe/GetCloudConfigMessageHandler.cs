/*
 * Answers named-pipe requests for cloud configuration by writing the requested value into the
 * incoming message itself. CanHandle limits it to GetCloudConfiguration messages, and CanRespond
 * always returns true. Each request kind sets exactly one field, taken from the watchdog settings,
 * the registry-backed settings or the runtime configuration. All other fields stay as the caller
 * sent them. The work is synchronous, and every path returns an already completed task, so results
 * travel only through the changed message.
 */
using Obrotro.CloudServices.AgentFoundation.Common.NamedPipe;
using Obrotro.CloudServices.AgentFoundation.Common.NamedPipe.Messages;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Obrotro.CloudServices.AgentWatchDog.Settings;
using Obrotro.CloudServices.AgentWatchDog.Tools;
using Obrotro.CloudServices.ServiceRuntime.ApiClient.Security;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.AgentWatchDog.NamedPipe
{
    public class GetCloudConfigMessageHandler : IMessageHandler
    {
        private readonly IAgentWatchDogSettings _settings;
        private readonly IConfiguration _configuration;

        public GetCloudConfigMessageHandler(IAgentWatchDogSettings settings, IConfiguration configuration)
        {
            _settings = settings;
            _configuration = configuration;
        }

        /// <summary>
        /// A message without a GetCloudConfiguration payload, or with a Request value not listed
        /// below, is left untouched.
        /// </summary>
        public Task HandleMessage(Message message)
        {
            var requestMessage = message.GetCloudConfiguration;
            if (requestMessage == null)
            {
                return Task.CompletedTask;
            }

            switch (requestMessage.Request)
            {
                case Request.Enabled:
                    requestMessage.IsEnabled = _settings.EnabledState == AgentWatchDogEnabled.Enabled;
                    break;
                case Request.UpdateUrl:
                    // The branch integration address format is used when BranchIntegrationUtils
                    // says this service qualifies. Otherwise the regular format is used. Both
                    // formats are filled with the same service name and customer name.
                    var serviceName = requestMessage.ServiceName;
                    requestMessage.ServiceAddress = BranchIntegrationUtils.UseBranchIntegrationFormat(serviceName, _settings)
                        ? SettingsUtilities.GenerateServiceUri(_settings.RegistrySettings.BranchIntegrationServiceAddressFormat, serviceName, _settings.RegistrySettings.CustomerName)
                        : SettingsUtilities.GenerateServiceUri(_settings.RegistrySettings.ServiceAddressFormat, serviceName, _settings.RegistrySettings.CustomerName);
                    break;
                case Request.AuthenticationSigningKey:
                    requestMessage.SigningKey = _settings.AuthenticationSigningKey;
                    break;
                case Request.ServiceKeySigningAlgorithm:
                    // A missing or invalid registry algorithm falls back to the fixed default
                    // below, so the reply never carries an empty or rejected registry value.
                    var pluginServiceSigningAlgorithmInRegistry = _settings.RegistrySettings?.ServiceKeySigningAlgorithm ?? string.Empty;
                    requestMessage.ServiceKeySigningAlgorithm = CwsSigningAlgorithm.IsValid(pluginServiceSigningAlgorithmInRegistry) ? pluginServiceSigningAlgorithmInRegistry : "CC-RSA-SHA256-2";
                    break;
                case Request.AuthenticationSignedKey:
                    // The signed key is produced for the URL supplied in the request, so callers
                    // must set Url before sending.
                    requestMessage.SignedKey = _settings.GetSignedKey(requestMessage.Url);
                    break;
                case Request.ServiceBusConnectionString:
                    // This request is always answered with an empty string, whatever the settings
                    // hold.
                    requestMessage.ServiceBusConnectionString = string.Empty;
                    break;
                case Request.SignalBusConnectionString:
                    requestMessage.SignalBusConnectionString = _settings.MessagingAddress;
                    break;
                case Request.IsBrokerEnabled:
                    requestMessage.IsBrokerEnabled = _settings.IsMessageBrokerEnabled;
                    break;
                case Request.CustomerName:
                    requestMessage.CustomerName = _settings.RegistrySettings.CustomerName;
                    break;
                case Request.ServiceProfileName:
                    requestMessage.ServiceProfileName = _settings.RegistrySettings.ServiceProfileName;
                    break;
                case Request.CustomerOrgId:
                    requestMessage.CustomerOrgId = _settings.RegistrySettings.CustomerOrgId;
                    break;
                case Request.EdgeServerId:
                    requestMessage.EdgeServerId = _settings.RegistrySettings.EdgeServerId;
                    break;
                case Request.ResourceLocationId:
                    requestMessage.ResourceLocationId = _settings.ResourceLocationId;
                    break;
                case Request.RegisteredServiceName:
                    requestMessage.RegisteredServiceName = _settings.RegistrySettings.RegisteredServiceName;
                    break;
                case Request.EdgeServerVersion:
                    // The edge server version comes from the runtime configuration, not from the
                    // settings object that the other cases read.
                    requestMessage.EdgeServerVersion = _configuration.EdgeServiceVersion;
                    break;
                case Request.IsInMaintenance:
                    requestMessage.IsInMaintenance = _settings.RegistrySettings.InMaintenance;
                    break;
                case Request.LogQueueConnectionString:
                    requestMessage.LogQueueConnectionString = _settings.LogQueueConnectionString;
                    break;
                case Request.LogQueueName:
                    requestMessage.LogQueueName = _settings.LogQueueName;
                    break;
                case Request.NetBiosQueryTimeout:
                    requestMessage.NetBiosQueryTimeout = _settings.RegistrySettings.NetBiosQueryTimeout;
                    break;
                default:
                    return Task.CompletedTask;
            }

            return Task.CompletedTask;
        }

        public bool CanHandle(MessageType messageType)
        {
            return messageType == MessageType.GetCloudConfiguration;
        }

        public bool CanRespond()
        {
            return true;
        }
    }
}
