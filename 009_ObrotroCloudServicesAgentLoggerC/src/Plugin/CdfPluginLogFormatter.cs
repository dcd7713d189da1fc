/*
 * Formats plugin log text by swapping a metadata placeholder for a header built from the logger
 * settings, and supplies the marker that closes an entry.
 */
using Obrotro.CloudServices.AgentLogger.Common.Settings;
using Obrotro.CloudServices.AgentLogger.Common.Utilities;

namespace Obrotro.CloudServices.AgentLogger.Common.Plugin
{
    public class CdfPluginLogFormatter : IPluginLogFormatter
    {
        private readonly ILoggerSettings _settings;
        
        public CdfPluginLogFormatter(ILoggerSettings settings)
        {
            _settings = settings;
        }

        public string FormatLog(string logMessage, string logDate, string logFileName, ulong lineNumber)
        {
            // Replace substitutes every occurrence of the placeholder, and text without it comes
            // back unchanged.
            return logMessage.Replace("%#Metadataitem#%", LogFormatUtilities.GenerateLogHeader(_settings));
        }

        public string LogEndTag { get { return "%#End#%"; } }
    }
}
