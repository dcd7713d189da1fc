namespace Obrotro.CloudServices.AgentFoundation.Common.Logging
{
    using System.IO;

    /// <summary>
    /// Where a provider's log files lie beneath the plugin log folder: a folder named after the provider, holding
    /// "{provider}.log" and the files rolled from it, which the agent logger collects by that name.
    /// </summary>
    public static class LogFormatting
    {
        private const string LogFileExtension = ".log";

        /// <summary>
        /// The provider's folder beneath the plugin log folder.
        /// </summary>
        public static string GetLogTraceProviderApplicationName(string providerName)
        {
            return providerName;
        }

        public static string GetLogTraceProviderLogfileName(string providerName)
        {
            return providerName + LogFileExtension;
        }

        public static string GetProviderLogFilePath(string providerName, string pluginLogFileLocation)
        {
            return Path.Combine(pluginLogFileLocation, GetLogTraceProviderApplicationName(providerName), GetLogTraceProviderLogfileName(providerName));
        }
    }
}
