/*
 * Contract for querying installer logs: names of non-rollback processes and the latest install log
 * files for a given time.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Obrotro.CloudServices.WindowsInstaller.Logs
{
    public interface ILoggingManager
    {
        IList<string> GetNonRollbackProcess(DateTime datetime);
        IList<FileInfo> GetLatestInstallLogFiles(DateTime dateTime);
    }
}
