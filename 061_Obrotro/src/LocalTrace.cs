/*
 * Trace sink whose single-string WriteLine does nothing. The format overload still builds the
 * string using the current culture before it is discarded.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Obrotro
{
    internal static class LocalTrace
    {
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static void WriteLine(string s)
        {
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static void WriteLine(string format, params object[] args)
        {
            WriteLine(string.Format(CultureInfo.CurrentCulture, format, args));
        }
    }
}
