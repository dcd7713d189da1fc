#define TRACE

using System;
using System.Diagnostics;
using System.Globalization;

namespace Obrotro.CloudServices.SetupTools
{
    /// <summary>
    /// Writes messages to the trace listeners of the current process.
    /// </summary>
    internal static class LocalTrace
    {
        public static void WriteLine(string format, params object[] args)
        {
            WriteLineCore(format, args);
        }

        public static void WriteLine(Exception exception)
        {
            WriteLineCore(exception.ToString());
        }

        /// <summary>
        /// Without arguments the text is written as is, so a message holding braces, such as an
        /// exception dump, is not parsed as a format string.
        /// </summary>
        private static void WriteLineCore(string format, params object[] args)
        {
            // Only format the message when arguments were supplied.

            if (args == null || args.Length == 0)
            {
                Trace.WriteLine(format);
                return;
            }

            // Formatting uses the current culture, so numbers and dates follow the user's locale.
            Trace.WriteLine(String.Format(CultureInfo.CurrentCulture, format, args));
        }
    }
}
