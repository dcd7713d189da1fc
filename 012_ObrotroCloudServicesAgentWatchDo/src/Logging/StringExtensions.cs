/*
 * Formats with the current culture, so numbers and dates follow the thread's culture settings.
 */
using System.Globalization;

namespace Obrotro.CloudServices.AgentWatchDog.Logging
{
    public static class StringExtensions
    {
        public static string AsMessage(this string format, params object[] args)
        {
            return string.Format(CultureInfo.CurrentCulture, format, args);
        }
    }
}
