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
           // Replaces every "service" in the string, not only the host part.
           return sourceUri.Replace("service", "*");
        }
    }
}
