/*
 * Fetches the latest install log files for a given DateTime through a privileged command client,
 * with retries, and reduces them to the names that appear in exactly one log file.
 * GetNonRollbackProcess builds on GetLatestInstallLogFiles, and a null from it, which means the
 * fetch threw, passes straight through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;
using Obrotro.CloudServices.AgentFoundation.Common.Clients;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Tools;
using Obrotro.CloudServices.WindowsInstaller.Settings;

namespace Obrotro.CloudServices.WindowsInstaller.Logs
{
    public sealed class LoggingManager : ILoggingManager
    {
        private readonly ILogContext _logger;
        private readonly IPrivilegedCmdClient _privilegedCmdClient;
        private readonly IWindowsInstallerSettings _settings;
        /// <summary>
        /// Matches names made of a prefix with no underscore, 14 digits, an underscore-number
        /// segment, then a captured name with an optional "_rollback" suffix before ".log". Each
        /// match times out after 2 seconds.
        /// </summary>
        private static readonly Regex CleanUpFileName = new Regex(@"^[^_]+_\d{14}(?:_\d+)_(\w+?)(?:_rollback)?.log$", RegexOptions.Compiled, TimeSpan.FromMilliseconds(2000));

        public LoggingManager(ILogContext logger, 
                              IPrivilegedCmdClient privilegedCmdClient,
                              IWindowsInstallerSettings settings)
        {
            _logger = logger;
            _privilegedCmdClient = privilegedCmdClient;
            _settings = settings;
        }
        public IList<FileInfo> GetLatestInstallLogFiles(DateTime dateTime)
        {
            _logger.Log.Information($"LoggingManager.GetLatestInstallLogFiles('{dateTime:s}')");
            try
            {
                return WcfRetry.Do(() => _privilegedCmdClient.GetLatestInstallLogFiles(dateTime), _settings.WcfRetries, _settings.WcfBaseDelaysInSecs);
            }
            catch (Exception exception)
            {
                _logger.Log.Error("GetLatestInstallLogFiles failed: " + exception.Message);
                return null;
            }
        }

        public IList<string> GetNonRollbackProcess(DateTime datetime)
        {
            var files = GetLatestInstallLogFiles(datetime);
            if (files == null)
            {
                return null;
            }
            // Matching names are kept only if they appear once. "A_12345678901234_7_Core.log" and
            // "A_12345678901234_8_Core_rollback.log" both yield "Core", a group of two, so Core is
            // dropped, while a lone "A_12345678901234_9_Setup.log" keeps "Setup". Names that do
            // not match are ignored.
            return files
                .Select(f => CleanUpFileName.Match(f.Name))
                .Where(m => m.Success)
                .Select(m => m.Groups[1].Value)
                .GroupBy(f => f)
                .Where(g => g.Count() == 1)
                .Select(g => g.Key)
                .ToList();
        }
    }
}
