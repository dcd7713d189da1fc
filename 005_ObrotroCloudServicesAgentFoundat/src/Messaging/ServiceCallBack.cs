/*
 * Answers incoming agent messages by parsing their type string, awaiting the matching notification
 * on the shared MessageNotifier, and wrapping that result in a reply AgentMessage. Each reply's
 * Type is the same enum name as the request's, and its Payload is a JSON string of a message
 * object that carries this service's name alongside the result. Every notification call receives
 * the single cancellation token captured at construction, not a token per message.
 */
using Obrotro.CloudServices.AgentFoundation.OnPremiseContracts;
using Obrotro.CloudServices.AgentFoundation.OnPremiseContracts.HealthData;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.AgentFoundation.OnPremiseCommon.Messaging
{
    public class ServiceCallBack : IMessagingCallback
    {
        private readonly MessageNotifier _messageNotifier;
        /// <summary>
        /// Copied into the ServiceName of every reply payload built by the Convert methods below.
        /// </summary>
        private readonly string _serviceName;
        /// <summary>
        /// Captured once and reused for every notification awaited by SendMessageCallBack.
        /// </summary>
        private readonly CancellationToken _cancellation;

        public ServiceCallBack(string serviceName, MessageNotifier messageNotifier, CancellationToken cancellation)
        {
            _serviceName = serviceName;
            _messageNotifier = messageNotifier;
            _cancellation = cancellation;
        }
        public async Task<AgentMessage> SendMessageCallBack(AgentMessage message)
        {
            // Example: a Type of "Ping" parses to AgentMessageType.Ping, routes to
            // PingNotification, and ConvertPingMessage sets the reply's Type back to "Ping".
            AgentMessageType messageType = ToAgentMessageType(message.Type);
            switch (messageType)
            {
                case AgentMessageType.Ping:
                    // ConfigureAwait(false) lets the rest of the method continue without returning
                    // to the caller's synchronization context.
                    var pingResult = await _messageNotifier.PingNotification(_cancellation).ConfigureAwait(false);
                    return ConvertPingMessage(pingResult);
                case AgentMessageType.StartMaintenance:
                    StartMaintenanceResultModel startResult = await _messageNotifier.StartMaintenanceNotification(_cancellation).ConfigureAwait(false);
                    return ConvertStartMaintenanceMessage(startResult);
                case AgentMessageType.StopMaintenance:
                    StopMaintenanceResultModel stopResult = await _messageNotifier.StopMaintenanceNotification(_cancellation).ConfigureAwait(false);
                    return ConvertStopMaintenanceMessage(stopResult);
                case AgentMessageType.CheckConnectivityTest:
                    var connectivityCheckResult = await _messageNotifier.CheckConnectivityTestNotification(_cancellation).ConfigureAwait(false);
                    return ConvertConnectivityTestsResult(connectivityCheckResult);
                case AgentMessageType.HealthData:
                    var healthDataResult = await _messageNotifier.GetHealthDataNotification(_cancellation).ConfigureAwait(false);
                    return ConvertHealthDataResult(healthDataResult);
                // Unknown, empty or unparseable types map to Unknown and yield a null reply instead
                // of an exception.
                default:
                    return null;
            }
        }

        private AgentMessage ConvertPingMessage(bool pingResult)
        {
            AgentMessage message = new AgentMessage
            {
                Type = AgentMessageType.Ping.ToString()
            };
            PingMessage msg = new PingMessage
            {
                ServiceName = _serviceName,
                Ping = pingResult
            };
            // Only the payload is serialized; Type stays a plain enum name, so it names which
            // message class the JSON in Payload holds.
            message.Payload = JsonConvert.SerializeObject(msg);
            return message;
        }

        private AgentMessage ConvertStartMaintenanceMessage(StartMaintenanceResultModel model)
        {
            AgentMessage message = new AgentMessage
            {
                Type = AgentMessageType.StartMaintenance.ToString()
            };
            StartMaintenanceMessage msg = new StartMaintenanceMessage
            {
                ServiceName = _serviceName,
                Completed = model?.Completed ?? true
            };
            message.Payload = JsonConvert.SerializeObject(msg);
            return message;
        }

        private AgentMessage ConvertStopMaintenanceMessage(StopMaintenanceResultModel model)
        {
            AgentMessage message = new AgentMessage
            {
                Type = AgentMessageType.StopMaintenance.ToString()
            };
            StopMaintenanceMessage msg = new StopMaintenanceMessage
            {
                ServiceName = _serviceName
            };
            message.Payload = JsonConvert.SerializeObject(msg);
            return message;
        }

        private AgentMessage ConvertConnectivityTestsResult(IEnumerable<ConnectivityCheckResultModel> results)
        {
            AgentMessage message = new AgentMessage
            {
                Type = AgentMessageType.CheckConnectivityTest.ToString()
            };
            ConnectivityCheckResultMessage msg = new ConnectivityCheckResultMessage
            {
                ServiceName = _serviceName,
                Results = results
            };
            message.Payload = JsonConvert.SerializeObject(msg);
            return message;
        }

        private AgentMessage ConvertHealthDataResult(IEnumerable<HealthDataResultModel> results)
        {
            AgentMessage message = new AgentMessage
            {
                Type = AgentMessageType.HealthData.ToString()
            };
            var msg = new HealthDataResultMessage
            {
                ServiceName = _serviceName,
                Results = results
            };
            // A null results sequence becomes a null Results value in the JSON rather than
            // throwing.
            message.Payload = JsonConvert.SerializeObject(msg);
            return message;
        }

        /// <summary>
        /// Enum.TryParse is case-sensitive here, so "ping" maps to Unknown; the empty check
        /// short-circuits before TryParse is tried.
        /// </summary>
        private static AgentMessageType ToAgentMessageType(string type) =>

                    string.IsNullOrEmpty(type) || !Enum.TryParse(type, out AgentMessageType result)

                        ? AgentMessageType.Unknown

                        : result;
    }
}
