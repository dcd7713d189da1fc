using System.Globalization;

namespace Obrotro.CloudServices.ApiModels.Strings
{
    /// <summary>
    /// Provides common string utility functions that can be called directly off of strings.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Formats a string using the same semantics of String.Format. This function uses the current culture.
        /// </summary>
        public static string AsMessage(this string format, params object[] args)
        {
            // Use this for user-facing text, where number and date formats follow the caller's
            // culture.
            return string.Format(CultureInfo.CurrentCulture, format, args);
        }

        /// <summary>
        /// Formats a string using the same semantics of String.Format. This function uses the invariant culture.
        /// </summary>
        public static string AsInvariant(this string format, params object[] args)
        {
            // Use this for identifiers and logs, where output must not change with culture.
            return string.Format(CultureInfo.InvariantCulture, format, args);
        }
    }
}
