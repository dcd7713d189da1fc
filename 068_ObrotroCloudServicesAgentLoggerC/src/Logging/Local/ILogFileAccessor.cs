using System.Collections.Generic;

namespace Obrotro.CloudServices.AgentLogger.Core.Logging.Local
{
    /// <summary>
    ///     Provides write access to the current in-progress log file.
    /// </summary>
    public interface ILogFileAccessor
    {
        /// <summary>Writes the given log messages to the current in-progress log file.</summary>
        /// <param name="logMessages">Messages to be writen to the log file, one message per list entry.</param>
        void WriteLogsToInProgressLogFile(IEnumerable<string> logMessages);
    }
}
