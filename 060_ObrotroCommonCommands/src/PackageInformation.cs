/*
 * Packs every log file under the per-server subfolders of a log folder into one cabinet named
 * after the support number, then writes out the cabinet's FileInfo. ProcessRecordInternal defaults
 * the server list to the local machine, resolves the folder, and stops with a terminating error if
 * any server still has a trace session. PackageFile writes a directive file through
 * CreateCabDirectiveFile, runs makecab on it, checks the result and deletes the directive file.
 * PackageFile sets CabFileName, and ProcessRecordInternal reads it afterwards to build the
 * returned FileInfo.
 */
namespace Obrotro.Common.Commands
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Management.Automation;
    using System.Reflection;
    using System.Security;
    using System.Text;
    using System.Collections.Generic;
    using Obrotro.Common.Commands.Data;

    [CmdletAttribute(VerbsCommon.New, "CtxInformationPackage",
        SupportsShouldProcess = true), XAOutputType(typeof(System.IO.FileInfo))]
    public class PackageInformation : DiagnosticCmdBase
    {
        [ParameterAttribute(Position = 1, ValueFromPipelineByPropertyName = true)]
        public string[] ServerName
        {
            get;
            set;
        }
        [ParameterAttribute(Mandatory = true, Position = 0,
            ParameterSetName = "BySupportNumber")]
        public string SupportNumber
        {
            get;
            set;
        }

        [ParameterAttribute]
        public string LogFileFolderPath
        {
            get;
            set;
        }
        private static string CabExtension = ".cab";
        private String CabFileName;

        /// <summary>
        /// Looks for makecab.exe in the system folder first, then in the folder that holds this
        /// assembly. The fallback path is returned without checking that it exists.
        /// </summary>
        private static String FindMakeCab()
        {
            String makeCab = Environment.GetFolderPath(Environment.SpecialFolder.System);
            makeCab += "\\makecab.exe";
            if (!File.Exists (makeCab))
            {
                Assembly myAssembly = Assembly.GetExecutingAssembly();
                makeCab = myAssembly.Location;
                // Cuts the path at its last backslash, so C:\tools\x.dll becomes C:\tools before
                // the file name is appended.
                int lastSlash = makeCab.LastIndexOf("\\",StringComparison.OrdinalIgnoreCase);
                makeCab = makeCab.Remove(lastSlash, makeCab.Length - lastSlash);
                makeCab += "\\makecab.exe";
            }
            return makeCab; 
        }

        /// <summary>
        /// Writes a makecab directive file. It starts with settings for a single MSZIP cabinet in
        /// the working directory with no size or file-count limit, then adds one line per log file
        /// that maps the file's full path to a name prefixed by its server folder.
        /// </summary>
        private Boolean CreateCabDirectiveFile(String filePath, String cabFileName)
        {
            try
            {
                FileInfo file = new FileInfo(filePath);
                if (file.Exists)
                {
                    file.Delete();
                }

                StreamWriter writer = new StreamWriter(file.Create(), Encoding.Default);

                writer.WriteLine(".Set CabinetNameTemplate=" + cabFileName);
                writer.WriteLine(".Set CompressionType=MSZIP");
                writer.WriteLine(".Set UniqueFiles=\"ON\"");
                writer.WriteLine(".Set Cabinet=on");
                writer.WriteLine(".Set DiskDirectory1=.");
                writer.WriteLine(".Set MaxDiskSize=0");
                writer.WriteLine(".Set DiskFileCountMax=0");

                foreach (String folder in this.ServerName)
                {
                    DirectoryInfo dir = new DirectoryInfo(LogFileFolderPath + "\\" + folder);
                    foreach (var logFile in dir.GetFiles())
                    {
                        // The server folder prefix keeps same-named logs from different servers
                        // apart, e.g. srv1\trace.etl is stored as srv1_%_trace.etl.
                        String destName = "\"" + folder + "_%_" + logFile.Name + "\"";
                        writer.WriteLine("\"" + logFile.FullName + "\" " + destName);
                    }
                }
                writer.Close();
            }
            catch (SecurityException se)
            {
                // We can not control the security issue
                ThrowTerminatingError(new ErrorRecord(se, "CreateCabDirectiveFile",
                    ErrorCategory.ObjectNotFound, null));
            }
            catch (UnauthorizedAccessException ue)
            {
                // We can not control this error either
                ThrowTerminatingError(new ErrorRecord(ue, "CreateCabDirectiveFile",
                    ErrorCategory.ObjectNotFound, null));
            }
            // Only true is ever returned; failures end the cmdlet through ThrowTerminatingError
            // instead.
            return true;
        }

        private Boolean PackageFile()
        {
            String ddfFileName = SupportNumber + ".ddf";
            // Paths are joined by plain concatenation, so LogFileFolderPath is expected to end
            // with a backslash, e.g. C:\logs\ and 1234 give C:\logs\1234.ddf.
            String ddfFilePath = LogFileFolderPath + ddfFileName;
            CabFileName = SupportNumber + PackageInformation.CabExtension;

            if (!CreateCabDirectiveFile(ddfFilePath, CabFileName))
                return false;

            String makeCab = PackageInformation.FindMakeCab();

            String Args = "/F " + "\"" + ddfFilePath + "\"";
            ProcessStartInfo psi = new ProcessStartInfo(makeCab, Args);
            psi.WindowStyle = ProcessWindowStyle.Hidden;
            // makecab runs in the log folder so that DiskDirectory1=. places the cabinet there,
            // where the existence check below looks for it.
            psi.WorkingDirectory = LogFileFolderPath;

            Process p = new Process();
            p.StartInfo = psi;
            try
            {
                p.Start();
            }
            catch (Exception ex)
            {
                // We can not control the exceptions
                ThrowTerminatingError(new ErrorRecord(ex, "PackageFile", ErrorCategory.InvalidResult, null));
            }

            p.WaitForExit();
            // A non-zero exit code and a missing cabinet both count as failure. Only on success
            // are the directive file and makecab's setup.rpt and setup.inf removed.
            if (p.ExitCode != 0 || !File.Exists(LogFileFolderPath + CabFileName))
            {
                ThrowTerminatingError(new ErrorRecord(new InvalidOperationException( LocalizedStrings.ErrorCreatingCab),
                    "PackageFile", ErrorCategory.InvalidResult, null));
            }
            else
            {
                File.Delete(LogFileFolderPath + "setup.rpt");
                File.Delete(LogFileFolderPath + "setup.inf");
                File.Delete(ddfFilePath);
            }

            return true;
        }


        protected override void ProcessRecordInternal()
        {
            if (ServerName == null)
            {
                ServerName = new[] { Environment.MachineName };
            }

            // Resolves the output folder before any path below is built from it.
            LogFileFolderPath = BuildDataPath(LogFileFolderPath);

            CtxTraceSession session;

            // A session found on any listed server stops the whole command before anything is
            // written.
            foreach (var server in ServerName)
            {
                session = GetServerSession(server);
                if (session != null)
                {
                    ThrowTerminatingError(
                        new ErrorRecord(new InvalidOperationException(
                            LocalizedStrings.ServerSessionCannotBeActive(server)),
                            "GetServerSession", ErrorCategory.InvalidOperation, ServerName));
                }
            }

            if (!PackageFile()) return;

            FileInfo cabfile = new FileInfo(LogFileFolderPath + CabFileName);
            WriteObject(cabfile);
        }
    }
}
