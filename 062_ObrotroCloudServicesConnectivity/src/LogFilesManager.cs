using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using Registry = Obrotro.CloudServices.AgentFoundation.Common.Registry;

namespace Obrotro.CloudServices.ConnectivityCheck.UI
{
    /// <summary>
    /// This class move logs created by SetupTools (configured to write on user temp) to
    /// %ProgramData%\Obrotro\WorkspaceCloud\InstallLogs
    /// </summary>
    public sealed class LogFilesManager
    {
        /// <summary>
        /// This method move (not copy) the logs copied on c:\users\someuser\temp\ObrotroLogs\CloudServicesSetup\
        /// to %ProgramData%\Obrotro\WorkspaceCloud\InstallLogs.
        /// </summary>
        public void MoveLogs()
        {
            var destinationDirectory = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Obrotro\\WorkspaceCloud\\InstallLogs\\");
            var tempDirectory =  Path.Combine(GetTempPath(), @"ObrotroLogs\CloudServicesSetup\");
            // Returns without moving anything when the temp folder is missing or empty. The
            // destination folder is created only when there are files to move.
            if(!Directory.Exists(tempDirectory))
                return;
            var files = Directory.GetFiles(tempDirectory);

            if(files.Length == 0)
                return;

            if(!Directory.Exists(destinationDirectory))
            {
                Directory.CreateDirectory(destinationDirectory);
            }

            foreach (var sourcePath in files)
            {
                var originalFile = new FileInfo(sourcePath);
                // A file may disappear between listing and moving. Such files are skipped
                // silently.
                if(File.Exists(sourcePath))
                {
                    var destinationPath = Path.Combine(destinationDirectory, originalFile.Name);
                    // On .NET Framework, MoveTo throws if the target already exists, so the older
                    // copy is deleted first.
                    if(File.Exists(destinationPath))
                        File.Delete(destinationPath);
                    originalFile.MoveTo(Path.Combine(destinationDirectory, originalFile.Name));
                     //else doesn't exists, something goes wrong. We cannot log here, we cannot trigger an error in order
                     //not get in a deadlock. We let the installer failed.
                }
            }
        }


        private static string GetTempPath()
        {
            var currentSessionId = Process.GetCurrentProcess().SessionId;
            var ssoTempPath = Path.GetTempPath();
            var tempPathParts = ssoTempPath.Split(new [] {'\\'}, StringSplitOptions.RemoveEmptyEntries);
            if (tempPathParts[tempPathParts.Length - 1].Equals(currentSessionId.ToString()))
                return string.Join("\\", tempPathParts.Take(tempPathParts.Length - 1));

            return ssoTempPath;
        }
    }
}
