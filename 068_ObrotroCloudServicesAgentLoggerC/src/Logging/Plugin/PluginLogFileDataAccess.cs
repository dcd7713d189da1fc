/*
 * Lists one plugin's log files in the directory named by the plugin under the configured
 * PluginLogFileLocation. Only names that start with the file prefix are kept, and they are ordered
 * by creation time, oldest first.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentLogger.Common.Plugin;
using Obrotro.CloudServices.AgentLogger.Common.Settings;

namespace Obrotro.CloudServices.AgentLogger.Core.Logging.Plugin
{
    public class PluginLogFileDataAccess : IPluginLogFileDataAccess
    {
        private readonly string _pluginName;
        private readonly string _fileName;
        private readonly ILoggerSettings _settings;
        private readonly ILogContext _logContext;

        /// <summary>
        /// Uses the plugin name as the file prefix as well, so files are matched by pluginName +
        /// "*" inside the pluginName directory.
        /// </summary>
        public PluginLogFileDataAccess(ILogContext logContext, string pluginName, ILoggerSettings settings) :
            this(logContext, pluginName, pluginName, settings)
        {
        }

        public PluginLogFileDataAccess(ILogContext logContext, string pluginName, string fileName, ILoggerSettings settings)
        {
            _logContext = logContext;
            _pluginName = pluginName;
            _fileName = fileName;
            _settings = settings;
        }

        /// <summary>
        /// The directory is resolved, and created if missing, as soon as this is called. The
        /// listing and the sort are deferred until the result is enumerated. A directory with no
        /// matches yields an empty sequence.
        /// </summary>
        public IEnumerable<IPluginLogFile> GetLogFiles()
        {
            return Directory.EnumerateFiles(GetLogFileDirectoryPath(), _fileName + "*").
                    Select(logFilePath => new PluginLogFile(logFilePath)).
                        OrderBy(v => v.CreationTimeUtc);
        }

        private string GetLogFileDirectoryPath()
        {
            var logFileDirectoryPath = Path.Combine(_settings.RegistrySettings.PluginLogFileLocation, _pluginName);
            if (!Directory.Exists(logFileDirectoryPath)) { Directory.CreateDirectory(logFileDirectoryPath); }
            return logFileDirectoryPath;
        }
    }
}
