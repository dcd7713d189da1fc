using System;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.IdentityManagement.Helpers
{
    /// <summary>
    /// This helper class maybe used to run the async calls in sync mode when there is no obvious way to run in sync mode
    /// </summary>
    public static class AsyncHelper
    {
        /// <summary>
        /// Uses the default scheduler and no cancellation, so work runs on the thread pool and not
        /// under the caller's synchronization context; that avoids a deadlock when blocking on a UI
        /// or request context.
        /// </summary>
        private static readonly TaskFactory TaskFactory = new TaskFactory(CancellationToken.None,
                                                                   TaskCreationOptions.None,
                                                                   TaskContinuationOptions.None,
                                                                   TaskScheduler.Default);

        /// <summary>
        /// Runs a task and waits synchronously until the completion.
        /// Please note this method can throw even if the function execution may be successful. 
        /// This is possible because often the ThreadPool tasks execute in a different thread context and the task may continue after the current context exits.
        /// Recommend TaskCreationOptions to be set to LongRunning
        /// </summary>
        /// <typeparam name="TResult">type of the result expected from the function</typeparam>
        /// <param name="func">the function to run in async</param>
        /// <returns>result of the function run</returns>
        public static TResult RunSync<TResult>(Func<Task<TResult>> func)
        {
            // StartNew returns a Task of Task; Unwrap waits for the inner task. GetResult rethrows
            // the original exception rather than an AggregateException.
            return TaskFactory
              .StartNew<Task<TResult>>(func)
              .Unwrap<TResult>()
              .GetAwaiter()
              .GetResult();
        }

        /// <summary>
        /// Runs a task and waits synchronously until the completion.
        /// Please note this method can throw even if the function execution may be successful. 
        /// This is possible because often the ThreadPool tasks execute in a different thread context and the task may continue after the current context exits.
        /// Recommend TaskCreationOptions to be set to LongRunning
        /// </summary>
        /// <param name="func">the function to run in async</param>
        public static void RunSync(Func<Task> func)
        {
            // Same pattern as the generic overload: without Unwrap only the start of func would be
            // awaited, not its completion.
            TaskFactory
              .StartNew<Task>(func)
              .Unwrap()
              .GetAwaiter()
              .GetResult();
        }
    }
}
