/*
 * Formats one log line with its date, file name and line number, and exposes an end tag.
 */
namespace Obrotro.CloudServices.AgentLogger.Common.Plugin;

public interface IPluginLogFormatter
{
    string FormatLog(string logMessage, string logDate, string logFileName, ulong lineNumber);

    string LogEndTag { get; }
}
