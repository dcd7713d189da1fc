/*
 * Holds the message broker's counters in one shared instance and turns them into a single JSON log
 * line. Callers increment leaf keys through the base store, while Add overwrites the two
 * response-duration averages from a MessageStatistics. ToLogLine reads every key and computes
 * summary totals from their children at read time. CustomMetricSender logs that line and then
 * calls Reset to start the next interval.
 */
using Newtonsoft.Json;

namespace Obrotro.CloudServices.CustomMetrics.MessageBroker
{
    public class MessageBrokerMetricStore : MetricStore
    {
        /// <summary>
        /// Creates the store on first access and returns that same object afterwards, so all
        /// callers share one set of counters.
        /// </summary>
        public static MessageBrokerMetricStore Instance => _instance ??= new MessageBrokerMetricStore();

        /// <summary>
        /// Static field initializers run before any static member of the type is used, so this is
        /// set before Instance first calls the constructor that hands it to the base.
        /// </summary>
        private static readonly MessageBrokerMetricNames MetricNames = new MessageBrokerMetricNames();
        private static MessageBrokerMetricStore _instance { get; set; }

        private MessageBrokerMetricStore() : base(MetricNames)
        {
        }

        /// <summary>
        /// Absent counters read as 0, so every field is written even in a quiet interval. With only
        /// CFSR 3 and CFNSR 2 stored, the line shows CFSR 3, CFNSR 2, TFR 5 and CICM 5, zeros
        /// elsewhere, plus Provider.
        /// </summary>
        public override string ToLogLine()
        {
            var metrics = new MessageBrokerMetrics
            {
                CountIncomingCloudMessages = GetMetricValue(MessageBrokerMetricNames.CountIncomingCloudMessages),
                CountOutgoingCloudMessages = GetMetricValue(MessageBrokerMetricNames.CountOutgoingCloudMessages),
                CountForwardedStreamingRequests = GetMetricValue(MessageBrokerMetricNames.CountForwardedStreamingRequests),
                CountForwardedNonStreamingRequests = GetMetricValue(MessageBrokerMetricNames.CountForwardedNonStreamingRequests),
                CountForwardedStreamingResponses = GetMetricValue(MessageBrokerMetricNames.CountForwardedStreamingResponses),
                CountForwardedNonStreamingResponses = GetMetricValue(MessageBrokerMetricNames.CountForwardedNonStreamingResponses),
                ErrorClientConnectionAlreadyExists = GetMetricValue(MessageBrokerMetricNames.ErrorClientConnectionAlreadyExists),
                CountAgentRegistrations = GetMetricValue(MessageBrokerMetricNames.CountAgentRegistrations),
                ErrorCachingClientConnection = GetMetricValue(MessageBrokerMetricNames.ErrorCachingClientConnection),
                ErrorReadingRequestPipeMessage = GetMetricValue(MessageBrokerMetricNames.ErrorReadingRequestPipeMessage),
                ErrorReadingRequestPipeNotConnected = GetMetricValue(MessageBrokerMetricNames.ErrorReadingRequestPipeNotConnected),
                ErrorConnectingToClient = GetMetricValue(MessageBrokerMetricNames.ErrorConnectingToClient),
                ErrorConnectingToCloud = GetMetricValue(MessageBrokerMetricNames.ErrorConnectingToCloud),
                ErrorDisconnectingFromCloud = GetMetricValue(MessageBrokerMetricNames.ErrorDisconnectingFromCloud),
                ErrorReceivingMessageFromClient = GetMetricValue(MessageBrokerMetricNames.ErrorReceivingMessageFromClient),
                ErrorClientConnectionBroken = GetMetricValue(MessageBrokerMetricNames.ErrorClientConnectionBroken),
                ErrorSendingMessageToClient = GetMetricValue(MessageBrokerMetricNames.ErrorSendingMessageToClient),
                ErrorReadingAgentWatchdogSettings = GetMetricValue(MessageBrokerMetricNames.ErrorReadingAgentWatchdogSettings),
                TotalErrors = GetMetricValue(MessageBrokerMetricNames.TotalErrors),
                TotalForwardedRequests = GetMetricValue(MessageBrokerMetricNames.TotalForwardedRequests),
                TotalForwardedResponses = GetMetricValue(MessageBrokerMetricNames.TotalForwardedResponses),
                ErrorNoConnectionFoundForNamespace = GetMetricValue(MessageBrokerMetricNames.ErrorNoConnectionFoundForNamespace),
                ErrorFailedToProcessMessage = GetMetricValue(MessageBrokerMetricNames.ErrorFailedToProcessMessage),
                TotalNamedPipeConnectionErrors = GetMetricValue(MessageBrokerMetricNames.TotalNamedPipeConnectionErrors),
                CountActiveClientConnections = GetMetricValue(MessageBrokerMetricNames.CountActiveClientConnections),
                ErrorCannotCalculateResponseTime = GetMetricValue(MessageBrokerMetricNames.ErrorCannotCalculateResponseTime),
                AvgNonStreamingResponseDurationMs = GetMetricValue(MessageBrokerMetricNames.AvgNonStreamingResponseDurationMs),
                AvgStreamingResponseDurationMs = GetMetricValue(MessageBrokerMetricNames.AvgStreamingResponseDurationMs),
                ErrorStreamClosedAbruptlyByClient = GetMetricValue(MessageBrokerMetricNames.ErrorStreamClosedAbruptlyByClient)
            };
            // Newtonsoft applies the JsonProperty names and Order values on MessageBrokerMetrics,
            // so the keys come out short and in that order.
            return JsonConvert.SerializeObject(metrics);
        }

        /// <summary>
        /// Aggregate runs before either average is read. Both counters are set to the averages, so
        /// a later call before a send replaces them rather than adding to them.
        /// </summary>
        public override void Add(MessageStatistics messageStatistics)
        {
            messageStatistics.Aggregate();
            // The difference lands the stored value on the new average: with 120 stored and an
            // average of 90, the increment is -30, leaving 90. An absent key reads 0, so the first
            // call stores the average itself, even 0, which makes IsEmpty false.
            IncrementMetric(
                MessageBrokerMetricNames.AvgNonStreamingResponseDurationMs, 
                messageStatistics.GetAvgNonStreamingResponseDuration() - GetMetricValue(MessageBrokerMetricNames.AvgNonStreamingResponseDurationMs)
            );
            // The streaming average follows the same rule under ASRD; neither key is a summary, so
            // IncrementMetric does not throw here.
            IncrementMetric(
                MessageBrokerMetricNames.AvgStreamingResponseDurationMs, 
                messageStatistics.GetAvgStreamingResponseDuration() - GetMetricValue(MessageBrokerMetricNames.AvgStreamingResponseDurationMs)
                );
        }
    }
}
