/*
 * Checks the duration counters by reading real performance counters back. Each test writes through
 * a counter object inside a using block, then reopens counters read-only by category, name and
 * instance and compares raw values. The recorded values must therefore outlive the writer's
 * disposal. A fresh GUID category per test keeps one run from seeing another's totals.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Obrotro.DeliveryServices.PerformanceCounters;
using Xunit;

namespace Security.Tests
{
    /// <summary>065's counters over the performance counter stand-in.</summary>
    public class PerformanceCounterTests
    {
        /// <summary>
        /// Opens the counter read-only (last argument true) and returns its uncalculated value.
        /// </summary>
        private static long Raw(string category, string counter, string instance) =>
            new PerformanceCounter(category, counter, instance, true).RawValue;

        [Fact]
        public void AveragingRateTotalCounter_RecordDuration_FeedsAverageBaseAndTotal_UnderSafeInstanceName()
        {
            var category = "Tests-" + Guid.NewGuid().ToString("N");
            using (var counter = new AveragingRateTotalCounter(category, "Lookup", "farm(1)#a"))
            {
                counter.RecordDuration(TimeSpan.FromMilliseconds(1));
                counter.RecordDuration(TimeSpan.FromMilliseconds(3));
            }

            // The two durations add up in microseconds, 1000 + 3000 = 4000, while the base counts
            // two calls, so a reader derives an average of 4000 / 2 = 2000. The instance name
            // farm(1)#a is read back as farm[1]_a: parentheses become brackets and # becomes an
            // underscore.
            Assert.Equal(4000, Raw(category, "Lookup Average Time (Microseconds)", "farm[1]_a"));
            Assert.Equal(2, Raw(category, "Lookup Average Time (Microseconds)Base", "farm[1]_a"));
            Assert.Equal(2, Raw(category, "Lookup   Calls Total", "farm[1]_a"));
        }

        [Fact]
        public void CreateCounterCreationData_NamesMatchTheCountersTheConstructorOpens()
        {
            var data = AverageRateTotalCounterStopWatch.CreateCounterCreationData("Lookup");

            // The names differ only in the run of spaces after the prefix (one, two, three), so
            // they must match exactly. The base entry has to sit directly after its average
            // counter.
            Assert.Equal(new[] { "Lookup Average Time (Microseconds)", "Lookup Average Time (Microseconds)Base", "Lookup  Calls / second", "Lookup   Calls Total" },
                data.Select(d => d.CounterName));
            Assert.Equal(PerformanceCounterType.AverageBase, data[1].CounterType);
        }

        [Fact]
        public void StopWatch_StopAndRecordTwice_RecordsOnce()
        {
            var category = "Tests-" + Guid.NewGuid().ToString("N");
            using (var counter = new AverageRateTotalCounterStopWatch(category, "Call", true))
            {
                counter.StopAndRecord();
                counter.StopAndRecord();
            }

            Assert.Equal(1, new PerformanceCounter(category, "Call   Calls Total", true).RawValue);
        }
    }
}
