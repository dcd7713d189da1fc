/*
 * Exercises the retry and compensating-command helpers with in-memory actions that count attempts
 * or append to a log. RetryableAction asks its policy's IsTransientException whether a failure
 * earns another attempt. CompositeCommand runs added steps in order and, on failure or on
 * UndoAsync, runs the undo delegates of completed steps in reverse. ParallelCompositeCommand lets
 * a step added with ignoreResult fail.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Obrotro.CloudServices.Logging;
using Obrotro.CloudServices.ServiceRuntime.Commands;
using Obrotro.CloudServices.ServiceRuntime.Retry;
using Xunit;

namespace ServiceRuntime.Tests
{
    public class RetryAndCommandTests
    {
        private sealed class IoRetryPolicy : RetryPolicy
        {
            /// <summary>
            /// Only IOException counts as transient; any other exception ends the retries at once.
            /// </summary>
            public override bool IsTransientException(Exception exception) => exception is IOException;
        }

        [Fact]
        public void A_transient_failure_is_retried_until_the_action_succeeds()
        {
            var attempts = 0;
            var action = new RetryableAction(() =>
            {
                // Attempts 1 and 2 throw and attempt 3 returns, so three attempts fit within
                // MaximumRetries = 3 and Finished becomes true.
                if (++attempts < 3)
                {
                    throw new IOException("share busy");
                }
            }, new IoRetryPolicy { MaximumRetries = 3 }, "copy report", new NullLogger());

            action.RetryUntilLimit();

            Assert.Equal(3, attempts);
            Assert.True(action.Finished);
        }

        [Fact]
        public void A_non_transient_failure_is_not_retried()
        {
            var attempts = 0;
            var action = new RetryableAction(() =>
            {
                attempts++;
                throw new UnauthorizedAccessException("denied");
            }, new IoRetryPolicy { MaximumRetries = 3 }, "copy report", new NullLogger());

            // The exception from the single attempt surfaces unchanged, and attempts stays at 1.
            Assert.Throws<UnauthorizedAccessException>(() => action.RetryUntilLimit());
            Assert.Equal(1, attempts);
        }

        [Fact]
        public async Task A_failing_step_undoes_the_completed_steps_in_reverse_order()
        {
            var log = new List<string>();
            var command = new CompositeCommand();
            command.Add(() => { log.Add("create account"); return Task.CompletedTask; }, () => { log.Add("delete account"); return Task.CompletedTask; });
            // Add returns a handle whose Value holds the step's result once the step has run, 42
            // here.
            var id = command.Add(() => { log.Add("create mailbox"); return Task.FromResult(42); }, () => { log.Add("delete mailbox"); return Task.CompletedTask; });
            command.Add(() => throw new InvalidOperationException("quota"), () => { log.Add("undo quota"); return Task.CompletedTask; });

            // The third step throws, so only the first two are undone, newest first. The failing
            // step's own undo never runs, which is why undo quota is absent from the log.
            await Assert.ThrowsAsync<InvalidOperationException>(() => command.RunAsync());

            Assert.Equal(42, id.Value);
            Assert.Equal(new[] { "create account", "create mailbox", "delete mailbox", "delete account" }, log);
        }

        [Fact]
        public async Task Undoing_a_successful_run_undoes_each_step_once()
        {
            var log = new List<string>();
            var command = new CompositeCommand { UndoFailedCommands = true };
            command.Add(() => Task.CompletedTask, () => { log.Add("delete account"); return Task.CompletedTask; });
            command.Add(() => Task.CompletedTask, () => { log.Add("delete mailbox"); return Task.CompletedTask; });

            await command.RunAsync();
            await command.UndoAsync();

            // After a successful run, UndoAsync calls each undo delegate once, in reverse order of
            // Add.
            Assert.Equal(new[] { "delete mailbox", "delete account" }, log);
        }

        [Fact]
        public async Task A_parallel_step_marked_ignore_result_may_fail_without_a_rollback()
        {
            var log = new List<string>();
            var command = new ParallelCompositeCommand();
            command.Add(() => Task.CompletedTask, () => { log.Add("delete account"); return Task.CompletedTask; });
            command.Add(() => throw new InvalidOperationException("no welcome mail"), () => Task.CompletedTask, ignoreResult: true);

            await command.RunAsync();

            // The ignored step's exception neither reaches the caller nor triggers the other
            // step's undo.
            Assert.Empty(log);
        }
    }
}
