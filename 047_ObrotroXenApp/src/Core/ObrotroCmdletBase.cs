/*
 * Serves as the base class for the cmdlets. It seals the PowerShell lifecycle methods, wraps them
 * with tracing, refuses to start when IMA interop is required but not initialized, and hands
 * per-record work to ProcessRecordInternal in derived classes. It also supplies shared helpers:
 * turning service error items into PowerShell errors, wildcard filtering, per-name confirmation,
 * terminating argument errors, and typed access to one CommandsService instance through
 * GetService. Through IErrorHandler, static helpers can report to the running cmdlet.
 */
using System;
using System.Globalization;
using System.Management.Automation;
using Obrotro.XenApp.Service;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Core
{
    /// <summary>
    /// <para>Common base of all cmdlets: tracing, IMA checks and error reporting.</para>
    /// </summary>
    public abstract class ObrotroCmdletBase : PSCmdlet, IErrorHandler
    {
        #region Members

        /// <summary>
        /// One service object per cmdlet instance; GetService casts it to the requested task
        /// interface.
        /// </summary>
        private CommandsService service = new CommandsService();

        /// <summary>
        /// A derived cmdlet can override this to return false, which skips the IMA check in
        /// BeginProcessing.
        /// </summary>
        protected virtual bool RequireIma
        {
            get { return true; }
        }

        #endregion

        #region Process

        protected abstract void ProcessRecordInternal();

        protected sealed override void BeginProcessing()
        {
            LocalTrace.TraceInformation("Invocation command line: " + this.MyInvocation.Line);
            // This check runs before any derived setup, so a cmdlet that needs IMA stops with a
            // terminating error, and neither BeginProcessingInternal nor record processing runs.
            if (this.RequireIma && !this.IsImaNetInitialized())
            {
                LocalTrace.TraceError("Unable to initialize IMA.Net");
                ErrorRecord record = new ErrorRecord(
                    new InvalidOperationException(Commands.LocalizedStrings.CmdletsMustRunAtServer),
                    "ImaInteropError",
                    ErrorCategory.InvalidOperation,
                    null);
                record.ErrorDetails = new ErrorDetails(Commands.LocalizedStrings.CmdletsMustRunAtServer);
                record.ErrorDetails.RecommendedAction = Commands.LocalizedStrings.ImaServiceMustBeRunning;
                base.ThrowTerminatingError(record);
            }
            LocalTrace.TraceInformation(">> BeginProcessing: " + this.MyInvocation.MyCommand.Name);
            this.BeginProcessingInternal();
        }

        /// <summary>
        /// Sealed so derived classes cannot bypass the tracing or the verbose note of the parameter
        /// set; they implement ProcessRecordInternal instead.
        /// </summary>
        protected sealed override void ProcessRecord()
        {
            LocalTrace.TraceInformation("++ Enter ProcessRecord: " + this.MyInvocation.MyCommand.Name);
            base.WriteVerbose(Commands.LocalizedStrings.DebugParameterSet(this.ParameterSetName));
            this.ProcessRecordInternal();
            LocalTrace.TraceInformation("++ Exit ProcessRecord: " + this.MyInvocation.MyCommand.Name);
        }

        protected sealed override void EndProcessing()
        {
            LocalTrace.TraceInformation("<< EndProcessing: " + this.MyInvocation.MyCommand.Name);
            this.EndProcessingInternal();
        }

        protected virtual void BeginProcessingInternal()
        {
        }

        protected virtual void EndProcessingInternal()
        {
        }

        /// <summary>
        /// Virtual, so a derived class can replace how initialization is detected.
        /// </summary>
        protected virtual bool IsImaNetInitialized()
        {
            IFarmTasks conn = this.GetService<IFarmTasks>();
            return conn.IsImaNetInitialized();
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Returns true for a null array or when no item is flagged as an error. Every flagged item
        /// is written as a non-terminating error, so the loop continues past the first failure, and
        /// unflagged items are ignored. The result code is appended as eight hex digits: Message
        /// "Access denied" with Result 5 becomes "Access denied (0x00000005)".
        /// </summary>
        public bool CheckImaError(ErrorItem[] errors)
        {
            if (errors == null)
            {
                return true;
            }
            bool success = true;
            foreach (ErrorItem error in errors)
            {
                if (error.IsError)
                {
                    base.WriteError(new ObrotroErrorRecord(
                        error.Result,
                        string.Format(CultureInfo.CurrentUICulture, "{0} (0x{1:X8})", error.Message, error.Result),
                        error.ErrorId,
                        error.Target,
                        (ErrorCategory)error.ErrorCategory));
                    success = false;
                }
            }
            return success;
        }

        public void WriteObject(object obj, string path, bool isContainer)
        {
            base.WriteObject(obj, true);
        }

        /// <summary>
        /// A null or empty pattern list matches everything. Otherwise each pattern is tried
        /// case-insensitively against every value, and the first hit returns true; for example,
        /// pattern web* matches WEB01 but not SRV01.
        /// </summary>
        protected static bool FilterStrings(string[] wildcards, params string[] values)
        {
            if (wildcards == null || wildcards.Length == 0)
            {
                return true;
            }
            foreach (string wildcard in wildcards)
            {
                WildcardPattern pattern = new WildcardPattern(wildcard, WildcardOptions.IgnoreCase);
                foreach (string value in values)
                {
                    if (pattern.IsMatch(value))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True when the values are missing or any of them holds a wildcard character, so the
        /// names have to be matched against the farm instead of being taken as they are.
        /// </summary>
        protected internal static bool IsWildcard(string[] values)
        {
            if (values == null)
            {
                return true;
            }
            foreach (string value in values)
            {
                if (WildcardPattern.ContainsWildcardCharacters(value))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Yields the names that ShouldProcess confirms, one prompt per name.
        /// </summary>
        protected System.Collections.Generic.IEnumerable<string> ShouldProcessString(System.Collections.Generic.IEnumerable<string> names)
        {
            if (names == null)
            {
                yield break;
            }
            foreach (string name in names)
            {
                if (base.ShouldProcess(name))
                {
                    yield return name;
                }
            }
        }

        /// <summary>
        /// Set by the LocalhostOnly switches: the command works on this server only. The service
        /// runs in process, so it always reaches the local farm server.
        /// </summary>
        protected bool ForceLocal { get; set; }

        /// <summary>
        /// Ends the cmdlet with a terminating error of category InvalidArgument. The message serves
        /// as both the exception text and the record text.
        /// </summary>
        protected void ThrowArgumentError(string message, string errorId, object target)
        {
            base.ThrowTerminatingError(new ObrotroErrorRecord(
                new ArgumentException(message),
                message,
                errorId,
                target,
                ErrorCategory.InvalidArgument));
        }

        /// <summary>
        /// Returns null when the service object does not implement T, so callers get a null
        /// connection rather than a cast exception.
        /// </summary>
        public T GetService<T>() where T : class
        {
            return this.service as T;
        }

        #endregion

        #region IErrorHandler

        /// <summary>
        /// These explicit implementations route IErrorHandler calls from static helpers to this
        /// instance's PSCmdlet output methods.
        /// </summary>
        void IErrorHandler.WriteVerbose(string message)
        {
            base.WriteVerbose(message);
        }

        void IErrorHandler.WriteDebug(string message)
        {
            base.WriteDebug(message);
        }

        void IErrorHandler.WriteError(ErrorRecord errorRecord)
        {
            base.WriteError(errorRecord);
        }

        void IErrorHandler.WriteWarning(string message)
        {
            base.WriteWarning(message);
        }

        void IErrorHandler.ThrowTerminatingError(ErrorRecord errorRecord)
        {
            base.ThrowTerminatingError(errorRecord);
        }

        #endregion
    }
}
