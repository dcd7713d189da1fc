using System;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using System.Text.RegularExpressions;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using LogLevel = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel;
using WixBootstrapper = Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Obrotro.CloudServices.SetupTools.Setup.MetaInstaller
{
    /// <summary>
    /// Handles the log files.
    /// </summary>
    // ReSharper disable once ClassNeverInstantiated.Global
    public sealed class LogFilesManager
    {
        private readonly WixBootstrapper.BootstrapperApplication _bootstrapper;
        private readonly IList<string> _logFiles;

        /// <summary>
        /// Lazily captures the digits between the first "_" and the next "_" or "."; for
        /// "_20180118161779_2071730_31" it captures 20180118161779. A match running over two
        /// seconds throws RegexMatchTimeoutException, which nothing in this class catches.
        /// </summary>
        private static readonly Regex FormatRegex = new Regex(@"_([0-9]*?)[_.]", RegexOptions.Compiled, TimeSpan.FromMilliseconds(2000));

        /// <summary>
        /// Created by WiX framework from this class prototype. Cannot be deleted.
        /// </summary>
        /// <param name="bootstrapper">Bootstrapper application.</param>
        public LogFilesManager(WixBootstrapper.BootstrapperApplication bootstrapper)
        {
            _bootstrapper = bootstrapper;
            _bootstrapper.PlanPackageComplete += BootstrapperPlanPackageComplete;
            // The bundle log always comes first; per-package logs are appended only as packages
            // finish planning, so copying before planning covers the bundle log alone.
            _logFiles = new List<string> { _bootstrapper.Engine.StringVariables["WixBundleLog"] };
        }

        /// <summary>
        /// <para>
        /// Copies the log files of the installation engine to ProgramData.
        /// </para>
        /// <para>
        /// The purpose of it is to keep the installation logs available and possible to upload.
        /// </para>
        /// </summary>
        public void CopyInstallationLogs()
        {
            try
            {
                // get programdata folder
                var programDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Obrotro\WorkspaceCloud\InstallLogs\");
                // CreateDirectory also creates the missing parent folders under ProgramData.
                if (!Directory.Exists(programDataFolder))
                {
                    Directory.CreateDirectory(programDataFolder);
                }

                foreach (var file in _logFiles)
                {
                    // Logs that were never written are skipped rather than failing the copy.
                    if (File.Exists(file))
                    {
                        // Copy to programdata.
                        var src = new FileInfo(file);
                        var copiedPath = Path.Combine(programDataFolder, src.Name);

                        // Overwrite is on, so a log with the same name from an earlier run is
                        // replaced.
                        FileInfo copied = src.CopyTo(copiedPath, true);
                        // Give network services read access to log files in programdata.
                        FileSecurity fileSecurity = copied.GetAccessControl();
                        // The Read rule is added to the copied log's ACL and saved after the copy
                        // is made.
                        fileSecurity.AddAccessRule(new FileSystemAccessRule("NETWORK SERVICE", FileSystemRights.Read, AccessControlType.Allow));
                        copied.SetAccessControl(fileSecurity);
                    }
                }
            }
            catch (Exception ex)
            {
                // One failure stops the remaining files from being copied; the error is only
                // logged, never rethrown.
                _bootstrapper.Engine.Log(LogLevel.Error, ex.Message);
            }
        }

        /// <summary>
        /// <para>
        /// Set LastInstallLogUploadedTimeStamp to the timestamp of the install log.
        /// </para>
        /// <para>
        /// This is used so that CIS doesn't start to upload a bunch of old logs.
        /// </para>
        /// </summary>
        /// <remarks>
        /// This is a "best effort" change. If this function fails, logs might be uploaded out of order.
        /// </remarks>
        public static void SetLastInstallLogUploadedTimeStampIfNeeded(WixBootstrapper.Engine engine)
        {
            var cisRegistry = new Settings(null, null);

            // Check if the CIS has any logs to upload.
            // If there are no logs, then the CIS is fresh install or has finished uploading all its logs.
            if (cisRegistry.LastInstallLogUploadedTimeStamp == 0)
            {
                string logFile = engine.StringVariables["WixBundleLog"];

                // With no match or an empty capture, TryParse fails and the registry is left
                // unchanged.
                Match match = FormatRegex.Match(logFile);

                if (match.Groups.Count >= 2)
                {
                    // First group is everything matched, second is the string captured by the ()
                    bool result = ulong.TryParse(match.Groups[1].ToString(), out var newTime);

                    if (result)
                    {
                        //We do this as the format is 20180118161779, which corresponds to what is on the disk: 20180118161779_2071730_31
                        cisRegistry.LastInstallLogUploadedTimeStamp = newTime - 1;
                    }
                }
            }
        }

        /// <summary>
        /// Called when a package is planned. Retrieve the names of all package specific log files.
        /// </summary>
        /// <param name="sender">Bootstrapper application.</param>
        /// <param name="e">Information about the event.</param>
        private void BootstrapperPlanPackageComplete(object sender, WixBootstrapper.PlanPackageCompleteEventArgs e)
        {
            // Package log variables exist only for packages that log, so each is looked up before
            // it is read.
            if (_bootstrapper.Engine.StringVariables.Contains("WixBundleLog_" + e.PackageId))
            {
                _logFiles.Add(_bootstrapper.Engine.StringVariables["WixBundleLog_" + e.PackageId]);
            }

            if (_bootstrapper.Engine.StringVariables.Contains("WixBundleRollbackLog_" + e.PackageId))
            {
                _logFiles.Add(_bootstrapper.Engine.StringVariables["WixBundleRollbackLog_" + e.PackageId]);
            }
        }
    }
}
