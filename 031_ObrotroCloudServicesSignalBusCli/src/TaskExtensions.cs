using System;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.SignalBus.Client
{
    /// <summary>
    /// This class provides static methods for common Task operations.
    /// </summary>
    public static class TaskExtensions
    {
        /// <summary>
        /// Observes a task event for pending exceptions without blocking caller.
        /// </summary>
        /// <param name="task">Task to be observed for exceptions.</param>
        public static void Forget(this Task task)
        {
            // Attaching a continuation that reads the exception marks it observed, so it never
            // reaches the unobserved-task handler.
            task.Catch((exception, _) =>
            {
                // No-op, just Catch exceptions so they are not treated as unobserved.
            });
        }

        /// <summary>
        /// Runs catchAction only on faults: the options skip cancelled and successful tasks. The
        /// action and state travel as one tuple to avoid a closure allocation.
        /// </summary>
        public static void Catch(this Task task, Action<AggregateException, object> catchAction, object state = null)
        {
            task.ContinueWith((t, o) =>
            {
                var tuple = (Tuple<Action<AggregateException, object>, object>)o;
                if (t.Exception != null)
                {
                    var act = tuple.Item1;
                    act(t.Exception, tuple.Item2);
                }
            },
            Tuple.Create(catchAction, state),
            TaskContinuationOptions.ExecuteSynchronously | TaskContinuationOptions.NotOnCanceled | TaskContinuationOptions.NotOnRanToCompletion);
        }

        /// <summary>
        /// This method is thread safe.
        /// </summary>
        public static void CompleteWith<T>(this Task task, TaskCompletionSource<T> tcs)
        {
            // Mirrors the task outcome onto tcs; a successful task sets default(T) since a plain
            // Task has no result. Each branch uses Set, so tcs must not be completed elsewhere or
            // it throws.
            task.ContinueWith((t, o) =>
            {
                var s = (TaskCompletionSource<T>)o;
                if (t.IsFaulted)
                {
                    s.SetException(t.Exception.InnerExceptions);
                }
                else if (t.Status == TaskStatus.RanToCompletion)
                {
                    tcs.SetResult(default(T));
                }
                else if (t.IsCanceled)
                {
                    s.SetCanceled();
                }
            }, tcs, TaskContinuationOptions.ExecuteSynchronously);
        }

        /// <summary>
        /// Waits for a wait handle without blocking calling thread.
        /// </summary>
        /// <param name="waitHandle">Wait handle to observe.</param>
        /// <returns>Task that will complete on signal.</returns>
        public static Task WaitOneAsync(this WaitHandle waitHandle)
        {
            if (waitHandle == null)
            {
                throw new ArgumentNullException(nameof(waitHandle));
            }

            var tcs = new TaskCompletionSource<object>();
            // Timeout -1 waits forever and true registers a one-shot wait, so the callback runs at
            // most once.
            var rwh = ThreadPool.RegisterWaitForSingleObject(waitHandle, (state, timedOut) => ((TaskCompletionSource<object>)state).SetResult(null), tcs, -1, true);
            // Unregisters the thread-pool wait once the task completes so the registration does
            // not outlive the signal.
            tcs.Task.ContinueWith((_, handle) => ((RegisteredWaitHandle)handle).Unregister(null), rwh, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
            return tcs.Task;
        }

        /// <summary>
        /// Causes an exception to be thrown if a task does not complete within the given time.
        /// </summary>
        /// <param name="task">Task to observe for completion.</param>
        /// <param name="timeout">Timeout to enforce.</param>
        /// <returns>Task that will fault with <see cref="TimeoutException"/> if it has been exceeded.</returns>
        public static async Task TimeoutAfter(this Task task, TimeSpan timeout)
        {
            if (task == null)
            {
                throw new ArgumentNullException(nameof(task));
            }

            var cancelTimeout = new CancellationTokenSource();
            // Cancelling the delay on success stops the timer; on timeout the original task keeps
            // running and its exceptions are not observed here.
            if (task == await Task.WhenAny(task, Task.Delay(timeout, cancelTimeout.Token)).ConfigureAwait(false))
            {
                cancelTimeout.Cancel();
                await task.ConfigureAwait(false);
            }
            else
            {
                throw new TimeoutException();
            }
        }

        /// <summary>
        /// Returns a source cancelled by either the original token or the timeout; the caller owns
        /// and must dispose it.
        /// </summary>
        public static CancellationTokenSource LinkTimeout(this CancellationToken originalToken, TimeSpan timeout)
        {
            CancellationTokenSource cancellation = null;
            try
            {
                var timeoutCancellation = new CancellationTokenSource(timeout);
                cancellation = CancellationTokenSource.CreateLinkedTokenSource(originalToken, timeoutCancellation.Token);
                return cancellation;
            }
            catch
            {
                if (cancellation != null)
                {
                    cancellation.Dispose();
                }

                throw;
            }
        }
    }
}
