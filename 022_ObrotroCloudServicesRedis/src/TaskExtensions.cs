/*
 * Adds a bounded wait to a task: it returns the task's result, or throws
 * OperationCanceledException when the timeout passes or the caller's token fires first, without
 * cancelling the task itself.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.Redis
{
    public static class TaskExtensions
    {
        public static async Task<T> WaitAsync<T>(this Task<T> task, TimeSpan timeout, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            
            // A task that has already finished skips the timer setup; for a faulted task, Result
            // throws an AggregateException rather than the inner exception.
            if (task.IsCompleted)
            {
                return task.Result;
            }
            
            // when we need to enforce task timeout
            
            using (var timeoutCts = new CancellationTokenSource(timeout))
            using (var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(timeoutCts.Token, cancellationToken))
            {
                var childTcs = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
                using (linkedCts.Token.Register(() => childTcs.TrySetCanceled()))
                {
                    await Task.WhenAny(task, childTcs.Task).ConfigureAwait(false);
                }

                // throw if timed out or cancelled
                linkedCts.Token.ThrowIfCancellationRequested();

                return await task.ConfigureAwait(false);
            }
        }
    }
}
