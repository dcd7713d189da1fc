/*
 * Builds one install-log line from an entry's text, timestamp, source file and line number, with a
 * header generated from the logging settings.
 */
using Obrotro.CloudServices.AgentLogger.Common.Utilities;

namespace Obrotro.CloudServices.AgentLogger.Common.Plugin.InstallLogs
{
    public class InstallPluginLogFormatter : IPluginLogFormatter
    {
        private readonly ILoggingSettings _settings;
        
        public InstallPluginLogFormatter(ILoggingSettings settings)
        {
            _settings = settings;
        }

        public string FormatLog(string logMessage, string logDate, string logFileName, ulong lineNumber)
        {
            var logHeader = LogFormatUtilities.GenerateLogHeader(_settings);
            // The role name is fixed as AgentLogger, the file name goes under the Message key and
            // the entry text under LogEntry.
            return $"TimeStamp={logDate} {logHeader} RoleName=AgentLogger Message={logFileName}, Line={lineNumber}, LogEntry={logMessage}";
        }

        /// <summary>
        /// A CRLF line break ends each entry.
        /// </summary>
        public string LogEndTag { get { return "\r\n"; } }
    }
}
