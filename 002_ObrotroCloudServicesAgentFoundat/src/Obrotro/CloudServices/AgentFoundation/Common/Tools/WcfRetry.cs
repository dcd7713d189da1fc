/*
 * Wraps an action, synchronous or asynchronous, with or without a result, in a Polly
 * wait-and-retry policy that catches any exception. Each of the four overloads builds a new policy
 * on every call, with the same linear backoff and logging, and runs the action through it. Once
 * the retries are used up, the last failure goes back to the caller.
 */
using System;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Polly;

namespace Obrotro.CloudServices.AgentFoundation.Common.Tools
{
    /// <summary>
    /// Helper class to retry WCF calls
    /// </summary>
    public static class WcfRetry
    {
        /// <summary>
        /// Retry WCF call 
        /// </summary>
        public static void Do(Action action, int retries = 5, int baseDelayInSecs = 5, ILogger logger = null)
        {
            // The delay grows linearly. With the defaults, retries 1 to 5 wait 5, 10, 15, 20 and
            // 25 seconds, so there are six attempts in all and up to 75 seconds of waiting.
            var retryPolicy = Policy
              .Handle<Exception>()
              .WaitAndRetry(retries, retryAttempt =>
                TimeSpan.FromSeconds(retryAttempt * baseDelayInSecs),
                (exception, timeSpan) =>
                {
                    // Logging is skipped when no logger is given. GetBaseException reports the
                    // innermost cause rather than any wrapping exception.
                    logger?.Error($"Retry executing WCF operation timeSpan={timeSpan} " +
                                  $"message={exception.GetBaseException().Message}");
                }
              );
          
            // The calling thread is blocked during the waits. If every attempt fails, the last
            // exception is rethrown to the caller.
            retryPolicy.Execute(action);
        }

        /// <summary>
        /// Retry wcf call and return results
        /// </summary>
        public static T Do<T>(Func<T> action, int retries = 5, int baseDelayInSecs = 5, ILogger logger = null)
        {
            var retryPolicy = Policy
                .Handle<Exception>()
                .WaitAndRetry(retries, retryAttempt =>
                        TimeSpan.FromSeconds(retryAttempt * baseDelayInSecs),
                    (exception, timeSpan) =>
                    {
                        logger?.Error($"Retry executing WCF operation timeSpan={timeSpan} " +
                                      $"message={exception.GetBaseException().Message}");
                    }
                );

            return retryPolicy.Execute(action);
        }

        /// <summary>
        /// Retry async wcf call
        /// </summary>
        public static Task Do(Func<Task> action, int retries = 5, int baseDelayInSecs = 5, ILogger logger = null)
        {
            // The async policy waits without blocking, so the returned task completes only after
            // the final attempt succeeds or fails.
            var retryPolicy = Policy
              .Handle<Exception>()
              .WaitAndRetryAsync(retries, retryAttempt =>
                TimeSpan.FromSeconds(retryAttempt * baseDelayInSecs),
                (exception, timeSpan) =>
                {
                    logger?.Error($"Retry executing WCF operation timeSpan={timeSpan} " +
                                  $"message={exception.GetBaseException().Message}");
                }
              );
            
            return retryPolicy.ExecuteAsync(action);
        }

        /// <summary>
        /// Retry async wcf call
        /// </summary>
        public static Task<T> Do<T>(Func<Task<T>> action, int retries = 5, int baseDelayInSecs = 5,
            ILogger logger = null)
        {
            var  retryPolicy = Policy
                .Handle<Exception>()
                .WaitAndRetryAsync(retries, retryAttempt =>
                        TimeSpan.FromSeconds(retryAttempt * baseDelayInSecs),
                    (exception, timeSpan) =>
                    {
                        logger?.Error($"Retry executing WCF operation timeSpan={timeSpan} " +
                                      $"message={exception.GetBaseException().Message}");
                    }
                );

            // A retries value of zero runs the action once, with no retry.
            return retryPolicy.ExecuteAsync(action);
        }
    }
}
