using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.IdentityManagement.Helpers
{
    /// <summary>
    /// Helpers for combining tasks.
    /// </summary>
    public static class TaskHelpers
    {
        /// <summary>
        /// Runs tasks asynchronously and waits for the first one to complete, applying the given predicate.
        /// </summary>
        /// <returns>Task completed successfully on finding a task that matches the predicate or else a null.</returns>
        public static async Task<T> WhenAny<T>(IEnumerable<Task<T>> tasks, System.Predicate<T> predicate, CancellationTokenSource cancellationTokenSource = null)
        {
            // A copy is taken so that finished tasks can be removed without changing the caller's
            // sequence.
            var taskList = tasks.ToList();

            while (taskList.Count > 0)
            {
                // Returns whichever task ends first, including faulted or cancelled ones; the
                // status is checked below.
                var finishedTask = await Task.WhenAny(taskList).ConfigureAwait(false);

                // Faulted or cancelled tasks are skipped rather than rethrown, so their exceptions
                // are not surfaced here.
                if (finishedTask.Status == TaskStatus.RanToCompletion &&
                    predicate(finishedTask.Result))
                {
                    // Cancelling lets the remaining tasks stop early when they observe this
                    // source's token.
                    if (cancellationTokenSource != null)
                    {
                        // cancel if something is in flight
                        cancellationTokenSource.Cancel();
                    }
                    return finishedTask.Result;
                }

                // Without this removal the loop would return the same finished task forever.
                taskList.Remove(finishedTask);
            }

            // The default is returned when no task matches or the input is empty, so a null or
            // zero result may also mean "not found".
            return default(T);
        }
    }
}
