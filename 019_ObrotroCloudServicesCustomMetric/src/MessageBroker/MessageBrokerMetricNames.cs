/*
 * Defines the short string keys the message broker store counts under, which are also the JSON
 * names in its log line. It also holds a map of summary keys whose values are summed from other
 * keys rather than counted. The store refuses increments to any summary key, and reading one
 * recurses through its children, so summaries may nest.
 */
using System.Collections.Generic;

namespace Obrotro.CloudServices.CustomMetrics.MessageBroker
{
    public class MessageBrokerMetricNames : IMetricNames
    {
        /// <summary>
        /// CICM and COCM are summary keys in the map below, so they are read as sums and cannot be
        /// incremented directly.
        /// </summary>
        public const string CountIncomingCloudMessages = "CICM";
        public const string CountOutgoingCloudMessages = "COCM";
        public const string CountForwardedStreamingRequests = "CFSR";
        public const string CountForwardedNonStreamingRequests = "CFNSR";
        public const string CountForwardedStreamingResponses = "CFSRR";
        public const string CountForwardedNonStreamingResponses = "CFNSRR";
        /// <summary>
        /// CAR and CACC appear in no summary, so they are plain counters.
        /// </summary>
        public const string CountAgentRegistrations = "CAR";
        public const string CountActiveClientConnections = "CACC";
        public const string ErrorCannotCalculateResponseTime = "ECCRT";
        /// <summary>
        /// The two averages are not counts: the store's Add sets them to millisecond averages by
        /// incrementing with a difference. Their values equal those in SharedMetricNames.
        /// </summary>
        public const string AvgStreamingResponseDurationMs = "ASRD";
        public const string AvgNonStreamingResponseDurationMs = "ANSRD";
        public const string ErrorClientConnectionAlreadyExists = "CCAE";
        public const string ErrorCachingClientConnection = "ECCC";
        public const string ErrorReadingRequestPipeMessage = "ERRPM";
        public const string ErrorReadingRequestPipeNotConnected = "ERRPNC";
        public const string ErrorConnectingToClient = "ECTC";
        public const string ErrorConnectingToCloud = "ECTCC";
        public const string ErrorDisconnectingFromCloud = "EDFC";
        public const string ErrorReceivingMessageFromClient = "ERMFC";
        public const string ErrorClientConnectionBroken = "ECCB";
        public const string ErrorSendingMessageToClient = "ESMTC";
        public const string ErrorNoConnectionFoundForNamespace = "ENCFFN";
        public const string ErrorFailedToProcessMessage = "EFTPM";
        public const string ErrorStreamClosedAbruptlyByClient = "ESCABC";
        public const string ErrorReadingAgentWatchdogSettings = "ERAWS";
        
        /// <summary>
        /// The four Total keys exist only as summary map entries; none is counted directly.
        /// </summary>
        public const string TotalErrors = "TE";
        public const string TotalForwardedRequests = "TFR";
        public const string TotalForwardedResponses = "TFRR";

        public const string TotalNamedPipeConnectionErrors = "TNPCE";
        
        /// <summary>
        /// Children are summed when read, and a child may itself be a summary, so no entry may lead
        /// back to itself or reading recurses without end. ECTC and the other named-pipe errors sit
        /// under both TE and TNPCE, so one such error raises both totals. For example, with CFSR 3
        /// and CFNSR 2 stored, TFR reads 5, and CICM, whose only child is TFR, also reads 5.
        /// </summary>
        public Dictionary<string, string[]> SummaryMetrics { get; set; } = new Dictionary<string, string[]>()
        {
            { TotalErrors, new [] { 
                ErrorClientConnectionAlreadyExists, 
                ErrorCachingClientConnection, 
                ErrorReadingRequestPipeMessage,
                ErrorReadingRequestPipeNotConnected, 
                ErrorConnectingToClient, 
                ErrorConnectingToCloud,
                ErrorDisconnectingFromCloud, 
                ErrorReceivingMessageFromClient, 
                ErrorClientConnectionBroken, 
                ErrorSendingMessageToClient,
                ErrorReadingAgentWatchdogSettings,
                ErrorNoConnectionFoundForNamespace,
                ErrorFailedToProcessMessage,
                ErrorCannotCalculateResponseTime,
                ErrorStreamClosedAbruptlyByClient
            } },
            { TotalNamedPipeConnectionErrors, new [] { 
                ErrorConnectingToClient,
                ErrorClientConnectionBroken, 
                ErrorReceivingMessageFromClient, 
                ErrorSendingMessageToClient }
            },
            { TotalForwardedRequests, new [] { CountForwardedStreamingRequests, CountForwardedNonStreamingRequests } },
            { TotalForwardedResponses, new [] { CountForwardedStreamingResponses, CountForwardedNonStreamingResponses } },
            { CountIncomingCloudMessages, new[] { TotalForwardedRequests } },
            { CountOutgoingCloudMessages, new [] { TotalForwardedResponses } }
        };
    }
}
