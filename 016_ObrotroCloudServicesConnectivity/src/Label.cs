using System;

namespace Obrotro.CloudServices.ConnectivityCheck
{
    public class Label
    {
        /// <summary>
        /// Mutable and static, so a change here affects every caller in the process.
        /// </summary>
        public static string ServiceBus { get; set; } = "https://*.servicebus.windows.net/";

        public static string ConvertServiceFormatUri(string sourceUri)
        {
           // Replaces only the first "service" in the string, which is the host part.
           int index = sourceUri.IndexOf("service", StringComparison.Ordinal);
           return index < 0 ? sourceUri : sourceUri.Substring(0, index) + "*" + sourceUri.Substring(index + "service".Length);
        }
    }
}
