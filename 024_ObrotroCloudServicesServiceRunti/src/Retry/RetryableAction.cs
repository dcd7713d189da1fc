using System;
using Obrotro.CloudServices.Logging;

namespace Obrotro.CloudServices.ServiceRuntime.Retry
{
    /// <summary>
    /// Provides a retryable wrapper around an Action
    /// </summary>
    public sealed class RetryableAction : RetryableBase
    {
        private readonly Action _func;

        /// <summary>
        /// Creates an instance of <see cref="RetryableAction"/>
        /// </summary>
        /// <param name="func">The inner action to perform using retry semantics.</param>
        /// <param name="policy">The retry policy to use.</param>
        /// <param name="message">A debug message to log for each retry attempt.</param>
        /// <param name="log">The logger to which the retry messages are sent.</param>
        public RetryableAction(Action func, RetryPolicy policy, string message, ILogger log)
            : base(policy, message, log)
        {
            // A null action is rejected here, after the base constructor has already run.
            if (func == null)
            {
                throw new ArgumentNullException(nameof(func));
            }

            _func = func;
        }

        /// <summary>
        /// Implements the invoke method by perform the inner action.
        /// </summary>
        protected override void Invoke()
        {
            // Each invocation runs the whole action again, so the action must tolerate being
            // repeated. Its exceptions propagate to the caller of Invoke.
            _func();
        }
    }
}
