using System.Collections.Generic;

namespace Obrotro.IdentityManagement.Logging
{
    /// <summary>
    /// Settings of a service's log: the rolling file (FileLogWriter) and the extra scrubbing lists,
    /// which are added to the Scrubber's defaults. A null list keeps the defaults alone.
    /// </summary>
    public interface IServiceLogConfiguration
    {
        string LogFileName { get; }

        /// <summary>
        /// Size in bytes at which the log file rolls.
        /// </summary>
        long LogFileSizeLimit { get; }

        /// <summary>
        /// Number of log files kept.
        /// </summary>
        int LogFileCountLimit { get; }

        IEnumerable<string> KeywordsToScrubMessage { get; }

        IEnumerable<string> FalsePositiveKeywordsNotToScrubMessage { get; }

        IEnumerable<string> PropertiesToPreserveWhenScrubbing { get; }
    }
}
