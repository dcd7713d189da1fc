/*
 * Strategy for the processing state. Each response is converted into an EdgeServerMessage and sent
 * to the handler the factory picks for its type, and the result is kept in a field. The next
 * BuildRequest copies that message's id, status and information into the outgoing request, so a
 * result is reported one round trip later. HandleResponse must therefore run before BuildRequest
 * for a message to be reported; before the first response, the request is just the base one.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentHub.ApiClient.Messaging;
using Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install;
using Obrotro.CloudServices.AgentWatchDog.Messaging.Interfaces;
using Obrotro.CloudServices.AgentWatchDog.Settings;
using Obrotro.CloudServices.AgentWatchDog.Tools;

using RetryInformation = Obrotro.CloudServices.AgentHub.ApiClient.Messaging.RetryInformation;

namespace Obrotro.CloudServices.AgentWatchDog.Messaging.StateStrategies
{
    internal sealed class ProcessingStrategy : StateStrategy
    {
        #region FIELDS

        private readonly IMessageHandlerFactory _messageHandlerFactory;
        /// <summary>
        /// The last message handled by HandleResponse. It is null until the first response and is
        /// replaced on each later response.
        /// </summary>
        private EdgeServerMessage _edgeServerMessage;

        #endregion
        #region CONSTRUCTOR

        public ProcessingStrategy(ILogContext logContext,
                                  IMessageHandlerFactory messageHandlerFactory,
                                  IAgentWatchDogSettings settings,
                                  IPackageInstallationOrchestrator bundleInstallationManager,
                                  IConfiguration configuration,
                                  string sid,
                                  IConfigurationService configurationService)
            : base(logContext, settings, bundleInstallationManager, configuration, sid, configurationService)
        {
            _messageHandlerFactory = messageHandlerFactory ?? throw new ArgumentNullException("messageHandlerFactory");
        }

        #endregion
        #region METHODS

        public override async Task<MessageRequest> BuildRequest()
        {

            MessageRequest messageRequest = await base.BuildRequest().ConfigureAwait(false);
            if (_edgeServerMessage != null)
            {
                // Information holds whatever the handler wrote, such as the forced-outage text;
                // otherwise it keeps the text from the received message.
                messageRequest.EdgeServerMessageRequest.Information = _edgeServerMessage.Information;
                messageRequest.EdgeServerMessageRequest.MessageId = _edgeServerMessage.Id;
                messageRequest.EdgeServerMessageRequest.Status = _edgeServerMessage.MessageStatus;
            }

            LogContext.Log.Information("Request build by ProcessingStrategy");
            return messageRequest;
        }

        public override async Task HandleResponse(MessageResponse messageResponse, CancellationToken cancellationToken)
        {
            if (messageResponse == null)
            {
                throw new ArgumentNullException("messageResponse");
            }

            cancellationToken.ThrowIfCancellationRequested();
            _edgeServerMessage = ToEdgeServerMessage(messageResponse);
            // A response without an EdgeServerMessageResponse converts to null, the field is left
            // null, and ProcessMessage throws ArgumentNullException out of this method. Otherwise
            // the handler's returned status overwrites the Succeeded default set during
            // conversion, while any Information the handler wrote on the message stays.
            _edgeServerMessage.MessageStatus = await ProcessMessage(_edgeServerMessage, cancellationToken).ConfigureAwait(false);
        }

        #endregion
        #region HELPERS

        private static EdgeServerMessage ToEdgeServerMessage(MessageResponse messageResponse)
        {
            if (messageResponse?.EdgeServerMessageResponse == null)
            {
                return null;
            }

            // A missing type becomes the enum's default value through GetValueOrDefault, and that
            // value then decides which handler the factory returns.
            return new EdgeServerMessage()
            {
                Type = messageResponse.EdgeServerMessageResponse.Type.GetValueOrDefault(),
                Id = messageResponse.EdgeServerMessageResponse.MessageId,
                Information = messageResponse.EdgeServerMessageResponse.Information,
                MessageStatus = EdgeServerMessageStatus.Succeeded,
                Outdated = messageResponse.EdgeServerMessageResponse.BootstrapperVersionOutdated,
                RetryInformation = messageResponse.EdgeServerMessageResponse.RetryInformation,
            };
        }

        private async Task<EdgeServerMessageStatus> ProcessMessage(EdgeServerMessage edgeServerMessage, CancellationToken cancellationToken)
        {
            if (edgeServerMessage == null)
            {
                throw new ArgumentNullException("edgeServerMessage");
            }

            cancellationToken.ThrowIfCancellationRequested();

            try
            {
                LogContext.Log.Information("Processing message {0} of type {1}", edgeServerMessage.Id, edgeServerMessage.Type);

                IMessageHandler messageProcessor = _messageHandlerFactory.CreateMessageProcessor(edgeServerMessage.Type);
                return await messageProcessor.ProcessMessage(edgeServerMessage, cancellationToken).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Any failure to create or run the handler, other than cancellation, is logged and
                // turned into Failed.
                LogContext.Log.Error("Encountered an unexpected exception while processing stored messages. : {0}", ex);
            }

            return EdgeServerMessageStatus.Failed;
        }

        #endregion
    }
}
