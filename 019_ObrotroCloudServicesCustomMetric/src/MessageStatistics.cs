/*
 * Keeps two counters of response durations in milliseconds, one for streaming and one for
 * non-streaming responses, fed by MessageTracker. Each counter is built with Average as its
 * aggregation function. Aggregate passes a name to each counter, and Reset replaces both counters
 * with new ones.
 */
using System.Collections.Generic;
using System.Linq;
using Obrotro.CloudServices.Diagnostics.Performance;

namespace Obrotro.CloudServices.CustomMetrics
{
    public class MessageStatistics
    {
        private static MessageStatistics _instance;
        /// <summary>
        /// Reset reassigns these fields, so a reference held from before keeps pointing at the old
        /// counter.
        /// </summary>
        public Counter<int> NonStreamingDurationsHistory;
        public Counter<int> StreamingDurationsHistory;

        public void SampleNonStreamingResponseDurationMs(int valueMilliseconds)
        {
            NonStreamingDurationsHistory.AddSample(valueMilliseconds);
        }

        public void SampleStreamingResponseDurationMs(int valueMilliseconds)
        {
            StreamingDurationsHistory.AddSample(valueMilliseconds);
        }

        public void Aggregate()
        {
            NonStreamingDurationsHistory.Aggregate("AveNonStreamingDurations");
            StreamingDurationsHistory.Aggregate("AveStreamingDurations");
        }
        public void Reset()
        {
            CreateCounters();
        }

        public static MessageStatistics Instance => _instance ??= new MessageStatistics();

        private static int Average(IList<int> samples)
        {
            // An empty list averages to 0 through DefaultIfEmpty. The result is truncated, e.g.
            // [100, 101] gives 100.5, which becomes 100.
            return (int) samples.Select(x => x).DefaultIfEmpty(0).Average();
        }
        
        private void CreateCounters()
        {
            NonStreamingDurationsHistory = new Counter<int>("NonStreamingDurationsHistory", Average);
            StreamingDurationsHistory = new Counter<int>("StreamingDurationsHistory", Average);
        }

        public int GetAvgNonStreamingResponseDuration()
        {
            return NonStreamingDurationsHistory.CurrentValue;
        }

        public int GetAvgStreamingResponseDuration()
        {
            return StreamingDurationsHistory.CurrentValue;
        }

        private MessageStatistics()
        {
            // The counters exist from construction, so samples can be added before any Reset.
            CreateCounters();
        }
    }
}
