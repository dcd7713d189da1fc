/*
 * Times each request-response pair by message id and counts requests and responses by kind. A
 * complete request stores its arrival time, and the complete response with the same MessageId
 * reads and removes it, then passes the elapsed milliseconds to MessageStatistics as a streaming
 * or non-streaming sample. A message is streaming when it carries the X-CC-Stream header, and only
 * a value ending in "eos" makes it complete. Non-streaming messages are complete at once. A
 * request must be tracked before its response; otherwise, or on any exception, ECCRT is
 * incremented and nothing is thrown.
 */
using System;
using System.Collections.Concurrent;
using Obrotro.CloudServices.SignalBus.Client.Models;

namespace Obrotro.CloudServices.CustomMetrics.MessageBroker
{
    public class MessageTracker
    {
        private static MessageTracker _instance;
        private readonly ConcurrentDictionary<string, DateTime> _requestStartTimes = new ConcurrentDictionary<string, DateTime>();
        private const string StreamingHeader = "X-CC-Stream";
        private const string StreamingHeaderEndOfStream = "eos";

        public void TrackRequest(ProtocolMessage request)
        {
            try
            {
                // Intermediate stream chunks return early, so the timer starts only at the chunk
                // whose header ends in "eos", e.g. "...eos" gives (true, true).
                var (isStreaming, isComplete) = IsComplete(request);
                if (!isComplete)
                {
                    return;
                }

                MessageBrokerMetricStore.Instance.IncrementMetric(isStreaming ? "CFSR" : "CFNSR");
                // TryAdd keeps the first start time when the same MessageId arrives twice, though
                // the counter above still increments.
                _requestStartTimes.TryAdd(request.MessageId, DateTime.Now);
            }
            catch (Exception)
            {
                MessageBrokerMetricStore.Instance.IncrementMetric("ECCRT");
            }
        }

        public void TrackResponse(ProtocolMessage response)
        {
            try
            {
                var (isStreaming, isComplete) = IsComplete(response);
                if (!isComplete)
                {
                    return;
                }

                // Counted before the duration lookup, so a response with no stored request is both
                // counted here and flagged with ECCRT below.
                MessageBrokerMetricStore.Instance.IncrementMetric(isStreaming ? "CFSRR" : "CFNSRR");

                var duration = CalculateResponseDuration(response.MessageId);
                if (duration.HasValue)
                {
                    if (isStreaming)
                    {
                        // The cast truncates fractional milliseconds, e.g. 12.7 ms is sampled as
                        // 12.
                        MessageStatistics.Instance.SampleStreamingResponseDurationMs((int)duration.Value.TotalMilliseconds);
                    }
                    else
                    {
                        MessageStatistics.Instance.SampleNonStreamingResponseDurationMs((int)duration.Value.TotalMilliseconds);
                    }
                }
                else
                {
                    MessageBrokerMetricStore.Instance.IncrementMetric("ECCRT");
                }
            }
            catch (Exception)
            {
                MessageBrokerMetricStore.Instance.IncrementMetric("ECCRT");
            }
        }

        public int CountRequests()
        {
            // The number of requests still waiting for a response, since entries are removed when
            // their response is timed.
            return _requestStartTimes.Count;
        }

        public void Reset()
        {
            _requestStartTimes.Clear();
        }

        public static MessageTracker Instance => _instance ??= new MessageTracker();

        /// <summary>
        /// The entry is removed after it is read, so a second response for the same id returns
        /// null. Example: stored 10:00:00.000, response at 10:00:00.250 gives 250 ms.
        /// </summary>
        private TimeSpan? CalculateResponseDuration(string messageId)
        {
            if (!_requestStartTimes.TryGetValue(messageId, out var requestReceived))
            {
                return null;
            }

            var duration = DateTime.Now - requestReceived;
            _requestStartTimes.TryRemove(messageId, out _);
            return duration;
        }

        private static (bool isStreaming, bool isComplete) IsComplete(ProtocolMessage response)
        {
            // A null or empty header dictionary means non-streaming.
            var isStreaming = response.Headers?.Keys != null && response.Headers.Keys.Count > 0 && response.Headers.ContainsKey(StreamingHeader);
            if (!isStreaming)
            {
                return (false, true);
            }

            // A value ending in "rst" increments ESCABC. Because it cannot also end in "eos", the
            // message is reported incomplete and is not timed.
            if (response.Headers[StreamingHeader].EndsWith("rst"))
            {
                MessageBrokerMetricStore.Instance.IncrementMetric("ESCABC");
            }

            return (true, response.Headers[StreamingHeader].EndsWith(StreamingHeaderEndOfStream));
        }

        private MessageTracker()
        {
        }
    }
}
