/*
 * Tests the agent retry library: the fluent Retry builder, the extension policies Fixed and
 * Exponential run through Transient.RunAsync, and each delay rule. A detector that treats only
 * TimeoutException as transient decides what is retried. Call counters show how many attempts ran.
 * The delay checks give exact values for fixed, linear, none and chained rules, and ranges for
 * exponential and jittered ones.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.Agent.Retry;
using Xunit;

namespace Obrotro.Tests.AgentRetry
{
    public class RetryTests
    {
        private sealed class TimeoutsAreTransient : ITransientErrorDetector
        {
            /// <summary>
            /// Only a TimeoutException counts as transient; any other exception ends the run at
            /// once.
            /// </summary>
            public bool IsTransient(Exception error) => error is TimeoutException;
        }

        [Fact]
        public async Task FluentExponentialRetriesTransientFailuresUntilSuccess()
        {
            int calls = 0;
            // With three tries, calls 1 and 2 throw and call 3 returns 3. Waits here are at most 4
            // ms, the first retry has none, and jitter adds at most 1 ms.
            var result = await Retry.OnTransient(new TimeoutsAreTransient()).Tries(3)
                .IntervalOf(TimeSpan.FromMilliseconds(1), TimeSpan.FromMilliseconds(4))
                .ImmediateFirstRetry().ExtraJitter(TimeSpan.FromMilliseconds(1))
                .Exponential(() => ++calls < 3 ? throw new TimeoutException() : Task.FromResult(calls));
            Assert.Equal(3, result);
        }

        [Fact]
        public async Task NonTransientFailureIsNotRetried()
        {
            int calls = 0;
            var policy = new TimeoutsAreTransient().Fixed(TimeSpan.FromMilliseconds(1), 5);
            // InvalidOperationException is not transient, so the five tries are never used and the
            // call runs once.
            await Assert.ThrowsAsync<InvalidOperationException>(() => Transient.RunAsync(() => { calls++; throw new InvalidOperationException(); }, policy));
            Assert.Equal(1, calls);
        }

        [Fact]
        public async Task RunAsyncGivesUpAfterTheTries()
        {
            int calls = 0;
            var policy = new TimeoutsAreTransient().Exponential(TimeSpan.FromMilliseconds(1), TimeSpan.FromMilliseconds(2), 3);
            await Assert.ThrowsAsync<TimeoutException>(() => Transient.RunAsync(_ => { calls++; throw new TimeoutException(); }, policy, CancellationToken.None));
            // Three tries that all time out make three calls, and the last TimeoutException is
            // rethrown.
            Assert.Equal(3, calls);
        }

        [Fact]
        public void DelayRulesFollowTheirSchedules()
        {
            Assert.Equal(TimeSpan.FromSeconds(2), new FixedIntervalDelay(TimeSpan.FromSeconds(2)).GetDelay(7));
            var linear = new LinearBackoffDelay(2.0, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(5));
            // With factor 2 and a 1-second base, attempt 2 waits 4 s, and the 5-second limit
            // bounds attempt 3 at 5 s.
            Assert.Equal(TimeSpan.FromSeconds(4), linear.GetDelay(2));
            Assert.Equal(TimeSpan.FromSeconds(5), linear.GetDelay(3));
            Assert.Equal(TimeSpan.Zero, new NoDelay().GetDelay(4));
            var exponential = new ExponentialBackoffDelay(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(8));
            var third = exponential.GetDelay(3).TotalMilliseconds;
            // Attempt 3 centres on 4 s, doubling 1, 2, 4 from the 1-second base, with a spread of
            // a third either way; attempt 20 is held at the 8-second limit with the same spread.
            Assert.InRange(third, 4000 * 2 / 3.0, 4000 * 4 / 3.0);
            Assert.InRange(exponential.GetDelay(20).TotalMilliseconds, 8000 * 2 / 3.0, 8000 * 4 / 3.0);
            // The first single attempt takes its delay from NoDelay, and later attempts take it
            // from the fixed rule.
            var chained = new ChainedDelayAlgorithm(new NoDelay(), new FixedIntervalDelay(TimeSpan.FromSeconds(1)), 1);
            Assert.Equal(TimeSpan.Zero, chained.GetDelay(1));
            Assert.Equal(TimeSpan.FromSeconds(1), chained.GetDelay(2));
            // Jitter adds between zero and one second to the fixed one-second delay.
            Assert.InRange(new ExtraJitter(new FixedIntervalDelay(TimeSpan.FromSeconds(1)), TimeSpan.FromSeconds(1)).GetDelay(1).TotalSeconds, 1, 2);
        }

        [Fact]
        public void NegativeExponentialIntervalIsRejected()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => new ExponentialBackoffDelay(TimeSpan.FromSeconds(-1), TimeSpan.FromSeconds(1)));
            // Zero tries is out of range, just as a negative base interval is.
            Assert.Throws<ArgumentOutOfRangeException>(() => Retry.OnTransient(new TimeoutsAreTransient()).Tries(0));
        }
    }
}
