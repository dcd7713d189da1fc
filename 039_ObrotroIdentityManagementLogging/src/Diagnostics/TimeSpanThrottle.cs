using System;

namespace Obrotro.IdentityManagement.Logging.Diagnostics
{
    /// <summary>
    /// Allows actions to occur no more frequently than the given interval.
    /// </summary>
    public class TimeSpanThrottle
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="throttlingTimeSpan">The throttling interval in which actions are to be executed.</param>
        public TimeSpanThrottle(TimeSpan throttlingTimeSpan)
        {
            // A zero or negative span never blocks, so every call runs.
            _throttlingTimeSpan = throttlingTimeSpan;
            _lockObject = new object();
        }

        /// <summary>
        /// Executes the provided action if the interval since the last execution is greater than the
        /// throttling interval provided in the constructor.
        /// </summary>
        /// <param name="work">The action to execute.</param>
        public void Execute(Action work)
        {
            lock (_lockObject)
            {
                DateTimeOffset currentTime = DateTimeOffset.UtcNow;

                // The first call always runs because no earlier time exists.
                if (_lastExecutionTime.HasValue && currentTime - _lastExecutionTime < _throttlingTimeSpan)
                {
                    return;
                }

                // The time is recorded before the work runs, so a failing action still uses up its
                // interval.
                _lastExecutionTime = currentTime;
            }

            // The work runs outside the lock, so a slow action does not block other callers, who
            // are throttled against the recorded start time.
            work();
        }

        private readonly TimeSpan _throttlingTimeSpan;
        private DateTimeOffset? _lastExecutionTime;
        private readonly object _lockObject;
    }
}
