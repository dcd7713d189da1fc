/*
 * Converts DateTime values to and from whole seconds or milliseconds since the Unix epoch. The To
 * methods call ToUniversalTime first, so Local and Unspecified values are treated as local time.
 * The cast truncates fractions, so 1.9 seconds becomes 1.
 */
using System;

namespace Obrotro.CloudServices.SignalBus.Galnozo.Auth.Internal
{
    internal static class UnixTime
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static long ToUnixTimeMilliseconds(DateTime date)
        {
            return (long)((date.ToUniversalTime() - UnixEpoch).TotalMilliseconds);
        }

        public static DateTime FromUnixTimeMilliseconds(long milliseconds)
        {
            return UnixEpoch.AddMilliseconds(milliseconds);
        }

        public static long ToUnixTimeSeconds(DateTime date)
        {
            return (long)((date.ToUniversalTime() - UnixEpoch).TotalSeconds);
        }

        public static DateTime FromUnixTimeSeconds(long seconds)
        {
            return UnixEpoch.AddSeconds(seconds);
        }
    }
}
