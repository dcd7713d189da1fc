/*
 * Handles a configuration message. If the maintenance lock cannot be taken, the message is
 * refused. Otherwise the raw message is wrapped to read its ConfigurationInformation payload, and
 * that payload goes to the registry configuration, whose status becomes the result. Apart from a
 * null message or a cancellation, failures end as a logged Failed status rather than an exception,
 * so the caller gets a status back.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentHub.ApiClient.Messaging;
using Obrotro.CloudServices.AgentWatchDog.LocalConfiguration;
using Obrotro.CloudServices.AgentWatchDog.Messaging.Interfaces;
using Obrotro.CloudServices.AgentWatchDog.Tools;

using Newtonsoft.Json;

namespace Obrotro.CloudServices.AgentWatchDog.Messaging.Handlers
{
    public sealed class ConfigurationMessageHandler : IMessageHandler
    {
        #region FIELDS

        private readonly ILogContext _logContext;
        private readonly IRegistryConfiguration _registryConfiguration;
        private readonly IConfigurationService _configurationService;

        #endregion
        #region CONSTRUCTOR

        public ConfigurationMessageHandler(ILogContext logContext, IRegistryConfiguration registryConfiguration, IConfigurationService configurationService)
        {
            _logContext = logContext;
            _registryConfiguration = registryConfiguration;
            _configurationService = configurationService ?? throw new ArgumentNullException("configurationService");
        }

        #endregion
        #region METHODS

        public async Task<EdgeServerMessageStatus> ProcessMessage(EdgeServerMessage edgeServerMessage, CancellationToken cancellationToken)
        {
            if (edgeServerMessage == null)
            {
                throw new ArgumentNullException("edgeServerMessage");
            }

            // When the maintenance lock is denied, this is reported as forced outage. The Failed
            // status and the Information text are written onto the message itself as well as
            // returned, and no configuration is attempted.
            if (!_configurationService.CanGrabMaintenanceLock())
            {
                edgeServerMessage.MessageStatus = EdgeServerMessageStatus.Failed;
                edgeServerMessage.Information = "Cannot process Configure message as connector is in forced outage mode.";
                return EdgeServerMessageStatus.Failed;
            }

            cancellationToken.ThrowIfCancellationRequested();

            _logContext.Log.Information("Processing Configuration message {0}.", edgeServerMessage.Id);
            // The typed wrapper reads the payload from the raw message. A null InformationModel is
            // treated as malformed input, and the whole wrapper is logged as JSON for diagnosis.
            var messageModel = new EdgeServerMessage<ConfigurationInformation>(edgeServerMessage);

            if (messageModel.InformationModel == null)
            {
                _logContext.Log.Error("Encountered a malformed Configuration message. : {0}", GetJsonString(messageModel));
                return EdgeServerMessageStatus.Failed;
            }

            try
            {
                return await _registryConfiguration.Configure(messageModel.InformationModel, cancellationToken).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception e)
            {
                _logContext.Log.Critical("Encountered an unexpected exception while configuration. : {0}", e);
                return EdgeServerMessageStatus.Failed;
            }
        }

        /// <summary>
        /// Serializes an object for a log line. A null input or any serialization error yields an
        /// empty string, so logging a malformed message cannot throw from here.
        /// </summary>
        private static string GetJsonString(object objectToSerialize)
        {
            if (objectToSerialize == null)
            {
                return string.Empty;
            }

            try
            {
                return JsonConvert.SerializeObject(objectToSerialize);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        #endregion
    }
}
