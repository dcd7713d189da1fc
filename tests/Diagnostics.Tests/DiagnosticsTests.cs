/*
 * Covers the performance pieces: PerformanceContext aggregation, CPU sampling, the SafeAverage
 * function and TimedCounter windows. PerformanceContext.Instance is shared process-wide, so the
 * first test registers a uniquely named counter and removes it at the end.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Obrotro.CloudServices.Diagnostics.AggregationFunctions;
using Obrotro.CloudServices.Diagnostics.Performance;
using Obrotro.CloudServices.Diagnostics.Performance.SamplingFunctions;
using Xunit;

namespace Diagnostics.Tests
{
    public class DiagnosticsTests
    {
        [Fact]
        public void Context_aggregates_a_counters_samples_into_its_current_value()
        {
            var context = PerformanceContext.Instance;
            context.AddCounter(new Counter<int>("diag-test-latency", Average.Function));
            context.AddSamples("diag-test-latency", new List<object> { 15, 20, 23 });

            context.AggregateCounter("diag-test-latency", "minute", clearSamples: true);

            var counter = (Counter<int>) context.GetCounter("diag-test-latency");
            // The average of 15, 20 and 23 is 58 / 3, about 19.33, which the int counter holds as
            // 19. Clearing the samples leaves one minute aggregation and no samples.
            Assert.Equal(19, counter.CurrentValue);
            Assert.Single(counter.Aggregations["minute"]);
            Assert.Empty(counter.Samples);
            context.RemoveCounter("diag-test-latency");
        }

        [Fact]
        public async Task SampleCpuAsInt_reads_the_total_processor_time()
        {
            var cpu = await WinSampling.SampleCpuAsInt();

            Assert.InRange(cpu, 0, 100);
        }

        [Fact]
        public void SafeAverage_moves_halfway_towards_each_later_value()
        {
            // 15 moves halfway to 20, giving about 17. That value then moves halfway to 23, giving
            // 20.
            Assert.Equal(20, SafeAverage.Function(new List<int> { 15, 20, 23 }));
        }

        [Fact]
        public async Task TimedCounter_forwards_one_reduced_value_per_expired_window()
        {
            var inner = new Counter<int>("diag-test-timed", Average.Function);
            var timed = new TimedCounter<int>(inner, System.TimeSpan.FromMilliseconds(50), SafeAverage.Function);
            timed.AddSample(10);
            timed.AddSample(30);
            // Samples stay in the timed counter until its 50 ms window ends, so nothing has
            // reached inner yet.
            Assert.Empty(inner.Samples);

            await Task.Delay(120);

            // After the window, 10 and 30 are reduced by SafeAverage to one value: halfway from 10
            // to 30 is 20.
            Assert.Equal(new[] { 20 }, timed.Samples);
        }
    }
}
