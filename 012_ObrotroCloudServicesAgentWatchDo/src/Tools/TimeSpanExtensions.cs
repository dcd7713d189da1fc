using System;
using System.Collections.Generic;
using System.Globalization;

namespace Obrotro.CloudServices.AgentWatchDog.Tools
{
    public static class TimeSpanExtensions
    {
        /// <summary>
        /// The span in words for the log, largest unit first, leaving out zero units: "1 day, 2 minutes". A zero span is
        /// "0 seconds"; a negative span is written as its length.
        /// </summary>
        public static string ToReadableString(this TimeSpan span)
        {
            span = span.Duration();
            var parts = new List<string>();
            AddPart(parts, span.Days, "day");
            AddPart(parts, span.Hours, "hour");
            AddPart(parts, span.Minutes, "minute");
            AddPart(parts, span.Seconds, "second");

            return parts.Count == 0 ? "0 seconds" : string.Join(", ", parts);
        }

        private static void AddPart(ICollection<string> parts, int value, string unit)
        {
            if (value != 0)
            {
                parts.Add(string.Format(CultureInfo.InvariantCulture, "{0} {1}{2}", value, unit, value == 1 ? string.Empty : "s"));
            }
        }
    }
}
