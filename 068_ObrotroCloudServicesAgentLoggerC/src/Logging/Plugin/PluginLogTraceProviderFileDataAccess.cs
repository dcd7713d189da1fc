/*
 * Lists the rolled log files of one trace provider. The directory name and the file name both come
 * from LogFormatting's mappings of the provider string, and the directory is created under
 * PluginLogFileLocation if missing. Matches are returned as a fully built list, oldest creation
 * time first, so any file-system error is logged here and rethrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentLogger.Common.Plugin;
using Obrotro.CloudServices.AgentLogger.Common.Settings;

namespace Obrotro.CloudServices.AgentLogger.Core.Logging.Plugin
{
    public class PluginLogTraceProviderFileDataAccess : IPluginLogFileDataAccess
    {
        private readonly string _traceProviderName;
        private readonly ILoggerSettings _settings;
        private readonly ILogContext _logContext;

        public PluginLogTraceProviderFileDataAccess(ILogContext logContext, string traceProviderName, ILoggerSettings settings)
        {
            _logContext = logContext;
            _traceProviderName = traceProviderName;
            _settings = settings;
        }

        public IEnumerable<IPluginLogFile> GetLogFiles()
        {
            try
            {
                string traceProviderLogFileName = LogFormatting.GetLogTraceProviderLogfileName(_traceProviderName);
                string traceProviderDirectory = LogFormatting.GetLogTraceProviderApplicationName(_traceProviderName);
                // Every ".log" in the name becomes ".*.log". For example, "Trace.log" gives the
                // pattern "Trace.*.log", which matches rolled names such as "Trace.1.log".
                string searchPattern = traceProviderLogFileName.Replace(".log", ".*.log");

                // ToList makes the listing and sort run inside this try, unlike the deferred query
                // in PluginLogFileDataAccess.
                return Directory.GetFiles(GetLogFileDirectoryPath(traceProviderDirectory), searchPattern).ToList().
                    Select(logFile => new PluginLogFile(logFile)).
                        OrderBy(v => v.CreationTimeUtc).ToList();
            }
            catch (Exception e)
            {
                _logContext.Log.Error(String.Format("PluginLogTraceProviderFileDA.GetLogFiles: Exception: {0} ", e));
                // Rethrown after logging. In GetReadableLogFiles it lands in the per-plugin catch,
                // so only this plugin is skipped for that cycle.
                throw;
            }
        }

        private string GetLogFileDirectoryPath(string fileName)
        {
            var logFileDirectoryPath = Path.Combine(_settings.RegistrySettings.PluginLogFileLocation, fileName);
            if (!Directory.Exists(logFileDirectoryPath)) { Directory.CreateDirectory(logFileDirectoryPath); }
            return logFileDirectoryPath;
        }
    }
}
