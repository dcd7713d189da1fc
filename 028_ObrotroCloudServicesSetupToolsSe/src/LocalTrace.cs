namespace Obrotro.CloudServices.SetupTools.Setup
{
    using System;
    using System.Diagnostics;

    internal static class LocalTrace
    {
        public static void WriteLine(string format, params object[] args)
        {
            WriteLineCore(format, args);
        }

        public static void WriteLine(Exception exception)
        {
            // The full ToString output is written, including stack trace and inner exceptions. A
            // null exception throws here.
            WriteLineCore(exception.ToString());
        }

        /// <summary>
        /// Writes the specified data to the trace listeners in the System.Diagnostics.Trace.Listeners collection.
        /// </summary>
        /// <param name="format">String or object to be written.</param>
        /// <param name="args">Arguments for the string format.</param>
        private static void WriteLineCore(string format, params object[] args)
        {
            // Formatting happens only when arguments are given. A message with literal braces and
            // no arguments goes out unchanged instead of throwing a FormatException.
            if (args != null && args.Length > 0)
            {
                Trace.WriteLine(string.Format(System.Globalization.CultureInfo.CurrentCulture, format, args));
            }
            else
            {
                Trace.WriteLine(format);
            }
        }
    }
}
