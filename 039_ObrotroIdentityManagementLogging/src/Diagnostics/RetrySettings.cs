using System;

namespace Obrotro.IdentityManagement.Logging.Diagnostics
{
    /// <summary>
    /// Retry settings class.
    /// </summary>
    public class RetrySettings
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public RetrySettings()
            : this(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(5), 10)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="initialDelay">Initial delay before the send retry loop starts.</param>
        /// <param name="interval">Retry interval.</param>
        /// <param name="retryCount">Number of retries.</param>
        public RetrySettings(TimeSpan initialDelay, TimeSpan interval, int retryCount)
        {
            // Defaults are 1 second before the first try, 5 seconds between tries and 10 tries, so
            // one send can take about 51 seconds before failing.
            InitialDelay = initialDelay;
            Interval = interval;
            RetryCount = retryCount;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="settings">Retry settings.</param>
        public RetrySettings(RetrySettings settings)
        {
            // A copy keeps each client's settings fixed even if the caller's object is changed.
            InitialDelay = settings.InitialDelay;
            Interval = settings.Interval;
            RetryCount = settings.RetryCount;
        }

        /// <summary>
        /// Gets the initial delay before the send retry loop starts.
        /// </summary>
        public TimeSpan InitialDelay { get; }

        /// <summary>
        /// Gets the Retry interval.
        /// </summary>
        public TimeSpan Interval { get; }

        /// <summary>
        /// Gets the number of retries.
        /// </summary>
        public int RetryCount { get; }
    }
}
