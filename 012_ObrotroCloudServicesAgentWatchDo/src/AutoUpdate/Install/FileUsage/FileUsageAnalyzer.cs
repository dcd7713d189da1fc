namespace Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install.FileUsage
{
    using System;
    using System.Diagnostics;
    using System.Runtime.ExceptionServices;
    using System.Text;

    /// <summary>
    /// Uses the Windows Restart Manager to find a process holding a lock on one file; every failure
    /// is reported as "not in use".
    /// </summary>
    internal static class FileUsageAnalyzer
    {
        /// <summary>
        /// The IsFileInUse method checks whether the specified file is locked by a process.
        /// </summary>
        /// <param name="filePath">The file to be checked.</param>
        /// <param name="usedBy">The file usage info.</param>
        /// <returns>True if the file is locked by a process; otherwise, false.</returns>
        [HandleProcessCorruptedStateExceptions]
        public static bool IsFileInUse(string filePath, out FileUsage usedBy)
        {
            var result = false;
            usedBy = null;

            try
            {
                // Session handle filled in by RmStartSession; it is passed to every later Rm call
                // and released by RmEndSession.
                var key = 0U;

                // Start a new session.
                var ret = NativeMethods.RmStartSession(ref key, 0U, new StringBuilder(32));
                // A nonzero return is a Win32 error code, so a failed start skips the check and
                // the method returns false.
                if (ret == 0U)
                {
                    // Register for the owner of the lock.
                    ret = NativeMethods.RmRegisterResources(key, 1U, new[] { filePath }, 0U, null, 0U, null);
                    if (ret == 0U)
                    {
                        // Check if the file is locked.
                        var pnProcInfoNeeded = 0U;
                        // On input this is the capacity of rgAffectedApps, so it must match the
                        // array length of 10.
                        var pnProcInfo = 10U;
                        var lpdwRebootReasons = 0U;
                        var rgAffectedApps = new RM_PROCESS_INFO[10];

                        // If more than 10 processes hold the file, this call fails instead of
                        // filling the array, and the file is reported as not in use.
                        ret = NativeMethods.RmGetList(
                              key,
                              ref pnProcInfoNeeded,
                              ref pnProcInfo,
                              rgAffectedApps,
                              ref lpdwRebootReasons);

                        // A successful call with zero processes means nobody holds the file.
                        if (ret == 0U && pnProcInfo > 0U)
                        {
                            // The first process in the list is the owner.
                            try
                            {
                                // Looking up the live process gives its full executable path,
                                // which is more useful than the short application name.
                                var proc = Process.GetProcessById((int)rgAffectedApps[0].Process.dwProcessId);
                                if (proc.MainModule != null)
                                {
                                    usedBy = new FileUsage { ProcessId = (uint)proc.Id, Process = proc.MainModule.FileName };
                                }
                            }
                            catch (Exception)
                            {
                                // The process may have exited, or its module may be unreadable
                                // across bitness or privilege, so the data that Restart Manager
                                // returned is used instead.
                                usedBy = new FileUsage { ProcessId = rgAffectedApps[0].Process.dwProcessId, Process = rgAffectedApps[0].strAppName };
                            }

                            result = true;
                        }
                    }

                    // End the session.
                    NativeMethods.RmEndSession(key);
                }
            }
            catch (Exception)
            {
                // This also catches corrupted-state exceptions from the native calls, because of
                // the attribute on the method.
                result = false;
            }

            return result;
        }
    }
}
