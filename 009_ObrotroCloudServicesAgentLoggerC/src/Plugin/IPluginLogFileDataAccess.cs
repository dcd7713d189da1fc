/*
 * Supplies the log files that one plugin source offers for processing.
 */
using System.Collections.Generic;

namespace Obrotro.CloudServices.AgentLogger.Common.Plugin;

public interface IPluginLogFileDataAccess
{
    IEnumerable<IPluginLogFile> GetLogFiles();
}
