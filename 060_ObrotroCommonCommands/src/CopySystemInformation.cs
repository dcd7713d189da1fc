using System;
using System.Management.Automation;
using System.IO;
using System.Linq;
using System.Collections.Generic;

namespace Obrotro.Common.Commands
{
    /// <summary>
    /// Cmdlet for copying XA tracing report
    /// </summary>
    /// <remarks>
    /// The script package files should be put along with the CDF binary
    /// This cmdlet looks for the script files and invoke cdf service to execute them
    /// </remarks>
    [Cmdlet(VerbsCommon.Copy, "CtxSystemInformation", SupportsShouldProcess = true), XAOutputType(typeof(FileInfo))]
    public class CopySystemInformation : DiagnosticCmdBase
    {
        #region public properties

        /// <summary>
        /// Server names to do tracing
        /// </summary>
        [Parameter(Position = 0, HelpMessage = "Server Name", ParameterSetName = "ByServerName", ValueFromPipelineByPropertyName = true)]
        public string[] ServerName { get; set; }

        /// <summary>
        /// Path to store Sstem information files
        /// </summary>
        [Parameter]
        public string LogFileFolderPath { get; set; }

        /// <summary>
        /// passThru flag
        /// </summary>
        [Parameter]
        public SwitchParameter PassThru { get; set; }
        #endregion

        #region constant
        private const string ScriptsDirectoryName = "CdfScripts";
        /// <summary>
        /// Log file extension name
        /// </summary>
        public const string LogFileExtension = ".log";

        #endregion

        #region Internal methods

        /// <summary>
        /// Enumerate script files in the specific folder
        /// </summary>
        /// <returns></returns>
        private IEnumerable<ScriptFile> EnumScriptFiles()
        {
            // The current directory of PowerShell is typically %SYSTEMROOT%\System32, so the scripts are looked up beside the assembly.
            Uri m_asmCodebase = new Uri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
            // Scripts are located from the assembly's folder, not the current directory.
            string path = Path.Combine(Path.GetDirectoryName(m_asmCodebase.LocalPath), ScriptsDirectoryName);

            DirectoryInfo dir = new DirectoryInfo(path);

            if (dir.Exists)
            {
                foreach (FileInfo info in dir.GetFiles("*.vbs"))
                {
                    ScriptFile s = new ScriptFile(info, ScriptLanguage.en);

                    // Only scripts that parse are run; a bad file is reported and skipped.
                    if (s.ParseFile())
                    {
                        yield return s;
                    }
                    else
                    {
                        this.WriteError(new ErrorRecord(
                            new InvalidOperationException(LocalizedStrings.ScriptBadFormat(s.FileName)),
                            "EnumScriptFiles", ErrorCategory.InvalidOperation, s));
                    }
                }
            }
            else
            {
                // A missing scripts folder is a non-terminating error; nothing runs, but the
                // cmdlet completes.
                this.WriteError(new ErrorRecord(
                            new InvalidOperationException(LocalizedStrings.ScriptDirectoryNotFound(path)),
                        "EnumScriptFiles", ErrorCategory.InvalidOperation, path));
            }
        }
        #endregion

        #region Override methods

        /// <summary>
        /// Process scenario request
        /// </summary>
        protected override void ProcessRecordInternal()
        {
            if (ServerName == null)
            {
                ServerName = new string[] { Environment.MachineName };
            }

            LogFileFolderPath = BuildDataPath(LogFileFolderPath);

            // The script list is enumerated once, so parse errors are written once rather than
            // once per server.
            ScriptFile[] allScriptNeedsToRun = EnumScriptFiles().ToArray();

            foreach (string name in ServerName)
            {
                // This creates the per-server folder before any script writes to it.
                string dir = GetLocalLogFilePath(name, LogFileFolderPath);
                foreach (ScriptFile oneFile in allScriptNeedsToRun)
                {
                    // Output log file name
                    string outputFile = dir + "\\" + oneFile.FileName;
                    // The log name is the script name plus ".log", e.g. "info.vbs" becomes
                    // "info.vbs.log".
                    outputFile += LogFileExtension;

                    // Run every file for every server
                    int succeeded = cdfService.RunScript(name, oneFile.FileFullName, outputFile);

                    // Any nonzero code is a failure and is described by the script's own error
                    // text.
                    if (succeeded != 0) // 0 CdfError.CdfErrorSuccess
                    {
                        WriteError(new ErrorRecord(new InvalidOperationException(LocalizedStrings.ScriptFailed(oneFile.FileName, name, oneFile.GetErrorString(succeeded))),
                            "ScriptError", ErrorCategory.InvalidOperation, oneFile));
                    }
                    else
                    {
                        WriteVerbose(LocalizedStrings.ScriptSucceeded(oneFile.FileName, name));
                        if (PassThru)
                        {
                            // The FileInfo is built from the full path of the output log.
                            FileInfo info = new FileInfo(outputFile);
                            WriteObject(info);
                        }
                    }
                }
            }
        }
        #endregion
    }
}
