using System;
using System.Globalization;

namespace Obrotro.IdentityManagement.Logging.Performance
{
    /// <summary>
    /// The timing of one operation, written as a property of a Performance entry, e.g.
    /// "Operation=Save DurationMs=12".
    /// </summary>
    public sealed class PerformanceInfo : ISafeLog
    {
        public PerformanceInfo(string operation, TimeSpan duration)
        {
            Operation = operation;
            Duration = duration;
        }

        public string Operation { get; }

        public TimeSpan Duration { get; }

        public string Message => string.Format(
            CultureInfo.InvariantCulture,
            "Operation={0} DurationMs={1}",
            Operation,
            (long)Duration.TotalMilliseconds);
    }
}
