using System;

namespace Obrotro.IdentityManagement.Helpers
{
    /// <summary>
    /// Provides utility methods for manipulating and converting date and time values.
    /// </summary>
    public static class TimeHelpers
    {
        /// <summary>
        /// Converts a Unix time value to a <see cref="DateTime"/> value (in UTC).
        /// </summary>
        /// <param name="unixTime">
        /// The Unix time value to convert.
        /// </param>
        /// <returns>
        /// The equivalent of the specified Unix time, as a <see cref="DateTime"/> value (in UTC).
        /// </returns>
        public static DateTime FromUnixTime(ulong unixTime)
        {
            // Unix epoch in UTC; the result is always DateTimeKind.Utc.
            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // AddSeconds throws if the value goes past DateTime.MaxValue. Example: 86400 gives
            // 1970-01-02.
            return epoch.AddSeconds(unixTime);
        }

        /// <summary>
        /// Converts a <see cref="DateTime"/> value to a Unix time value.
        /// </summary>
        /// <param name="date">
        /// The <see cref="DateTime"/> value to convert.
        /// </param>
        /// <returns>
        /// The equivalent of the specified <see cref="DateTime"/>, as a Unix time.
        /// </returns>
        public static ulong ToUnixTime(DateTime date)
        {
            // A Local or Unspecified date is subtracted without converting it to UTC, so the
            // date's kind affects the result.
            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // Fractional seconds are rounded, not truncated. Dates before 1970 give a negative
            // value, which makes Convert throw OverflowException.
            return Convert.ToUInt64((date - epoch).TotalSeconds);
        }
    }
}
