/*
 * Serializable snapshot of the message broker counters that ToLogLine fills and Newtonsoft writes
 * as one JSON line. Each property's JSON name is the same short key the store counts under, so log
 * fields and stored keys line up, and Order places each field in the line. Every value is an int
 * copied from the store: summary fields carry sums computed at read time, and the two average
 * fields carry milliseconds.
 */
using Newtonsoft.Json;

namespace Obrotro.CloudServices.CustomMetrics.MessageBroker
{
    public class MessageBrokerMetrics
    {
        /// <summary>
        /// Derived from TFR, so when filled by ToLogLine it equals forwarded streaming plus
        /// non-streaming requests.
        /// </summary>
        [JsonProperty(PropertyName = MessageBrokerMetricNames.CountIncomingCloudMessages, Order = 1)]
        public int CountIncomingCloudMessages { get; set; }

        /// <summary>
        /// Derived likewise from TFRR, the forwarded streaming plus non-streaming responses.
        /// </summary>
        [JsonProperty(PropertyName = MessageBrokerMetricNames.CountOutgoingCloudMessages, Order = 2)]
        public int CountOutgoingCloudMessages { get; set; }
        
        /// <summary>
        /// The four forwarded counts that follow are the leaves that TFR and TFRR sum.
        /// </summary>
        [JsonProperty(PropertyName = MessageBrokerMetricNames.CountForwardedStreamingRequests, Order = 3)]
        public int CountForwardedStreamingRequests { get; set; }
        
        [JsonProperty(PropertyName = MessageBrokerMetricNames.CountForwardedNonStreamingRequests, Order = 4)]
        public int CountForwardedNonStreamingRequests { get; set; }
        
        [JsonProperty(PropertyName = MessageBrokerMetricNames.CountForwardedStreamingResponses, Order = 5)]
        public int CountForwardedStreamingResponses { get; set; }
        
        [JsonProperty(PropertyName = MessageBrokerMetricNames.CountForwardedNonStreamingResponses, Order = 6)]
        public int CountForwardedNonStreamingResponses { get; set; }
        
        /// <summary>
        /// Counted directly; no summary includes agent registrations.
        /// </summary>
        [JsonProperty(PropertyName = MessageBrokerMetricNames.CountAgentRegistrations, Order = 7)]
        public int CountAgentRegistrations { get; set; }

        /// <summary>
        /// Each Error field is a child that TE adds up. A new error key must also be listed under
        /// TE in the summary map, or TE leaves it out.
        /// </summary>
        [JsonProperty(PropertyName = MessageBrokerMetricNames.ErrorClientConnectionAlreadyExists, Order = 8)]
        public int ErrorClientConnectionAlreadyExists { get; set; }

        [JsonProperty(PropertyName = MessageBrokerMetricNames.ErrorCachingClientConnection, Order = 9)]
        public int ErrorCachingClientConnection { get; set; }

        [JsonProperty(PropertyName = MessageBrokerMetricNames.ErrorReadingRequestPipeMessage, Order = 10)]
        public int ErrorReadingRequestPipeMessage { get; set; }
        
        [JsonProperty(PropertyName = MessageBrokerMetricNames.ErrorReadingRequestPipeNotConnected, Order = 11)]
        public int ErrorReadingRequestPipeNotConnected { get; set; }

        /// <summary>
        /// Also a child of TNPCE, along with the broken-connection, receive and send errors.
        /// </summary>
        [JsonProperty(PropertyName = MessageBrokerMetricNames.ErrorConnectingToClient, Order = 12)]
        public int ErrorConnectingToClient { get; set; }

        [JsonProperty(PropertyName = MessageBrokerMetricNames.ErrorConnectingToCloud, Order = 13)]
        public int ErrorConnectingToCloud { get; set; }
        
        [JsonProperty(PropertyName = MessageBrokerMetricNames.ErrorDisconnectingFromCloud, Order = 14)]
        public int ErrorDisconnectingFromCloud { get; set; }

        [JsonProperty(PropertyName = MessageBrokerMetricNames.ErrorReceivingMessageFromClient, Order = 15)]
        public int ErrorReceivingMessageFromClient { get; set; }

        [JsonProperty(PropertyName = MessageBrokerMetricNames.ErrorClientConnectionBroken, Order = 16)]
        public int ErrorClientConnectionBroken { get; set; }

        [JsonProperty(PropertyName = MessageBrokerMetricNames.ErrorSendingMessageToClient, Order = 17)]
        public int ErrorSendingMessageToClient { get; set; }
        
        [JsonProperty(PropertyName = MessageBrokerMetricNames.ErrorReadingAgentWatchdogSettings, Order = 18)]
        public int ErrorReadingAgentWatchdogSettings { get; set; }

        /// <summary>
        /// Summary field: the sum of the fifteen error keys listed under TE.
        /// </summary>
        [JsonProperty(PropertyName = MessageBrokerMetricNames.TotalErrors, Order = 19)]
        public int TotalErrors { get; set; }

        /// <summary>
        /// Summary field: CFSR plus CFNSR; CICM reports the same number.
        /// </summary>
        [JsonProperty(PropertyName = MessageBrokerMetricNames.TotalForwardedRequests, Order = 20)]
        public int TotalForwardedRequests { get; set; }

        /// <summary>
        /// Summary field: CFSRR plus CFNSRR; COCM reports the same number.
        /// </summary>
        [JsonProperty(PropertyName = MessageBrokerMetricNames.TotalForwardedResponses, Order = 21)]
        public int TotalForwardedResponses { get; set; }

        [JsonProperty(PropertyName = MessageBrokerMetricNames.ErrorNoConnectionFoundForNamespace, Order = 22)]
        public int ErrorNoConnectionFoundForNamespace { get; set; }
        
        [JsonProperty(PropertyName = MessageBrokerMetricNames.ErrorFailedToProcessMessage, Order = 23)]
        public int ErrorFailedToProcessMessage { get; set; }
        
        /// <summary>
        /// Summary field over four connection errors that are also inside TE.
        /// </summary>
        [JsonProperty(PropertyName = MessageBrokerMetricNames.TotalNamedPipeConnectionErrors, Order = 24)]
        public int TotalNamedPipeConnectionErrors { get; set; }


        /// <summary>
        /// Counted directly, not part of any summary.
        /// </summary>
        [JsonProperty(PropertyName = MessageBrokerMetricNames.CountActiveClientConnections, Order = 24)]
        public int CountActiveClientConnections { get; set; }

        /// <summary>
        /// Part of TE even though it sits after the totals in the line.
        /// </summary>
        [JsonProperty(PropertyName = MessageBrokerMetricNames.ErrorCannotCalculateResponseTime, Order = 25)]
        public int ErrorCannotCalculateResponseTime { get; set; }
        
        /// <summary>
        /// Milliseconds set by the store's Add to the latest average, not a running count.
        /// </summary>
        [JsonProperty(PropertyName = MessageBrokerMetricNames.AvgNonStreamingResponseDurationMs, Order = 26)]
        public int AvgNonStreamingResponseDurationMs { get; set; }
        
        [JsonProperty(PropertyName = MessageBrokerMetricNames.AvgStreamingResponseDurationMs, Order = 27)]
        public int AvgStreamingResponseDurationMs { get; set; }

        /// <summary>
        /// Included in TE.
        /// </summary>
        [JsonProperty(PropertyName = MessageBrokerMetricNames.ErrorStreamClosedAbruptlyByClient, Order = 28)]
        public int ErrorStreamClosedAbruptlyByClient { get; set; }

        /// <summary>
        /// Get-only with a fixed value, yet Newtonsoft still writes it, so every line names its
        /// provider. Order 29 puts it last, whereas the other providers' classes put it first.
        /// </summary>
        [JsonProperty(PropertyName = "Provider", Order = 29)]
        public string Provider { get; } = "MessageBroker";
    }
}
