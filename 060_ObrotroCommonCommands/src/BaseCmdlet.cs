using System;
using System.Management.Automation;

namespace Obrotro.Common.Commands
{
    /// <summary>
    /// An attribute for cmdlet to declare the type of the PSObject they return.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public sealed class XAOutputTypeAttribute : Attribute
    {
        /// <summary>
        /// Records the PSObject type a cmdlet returns; only one may be applied per class, and
        /// derived cmdlets inherit it.
        /// </summary>
        public XAOutputTypeAttribute(Type outputType)
        {
            this.OutputType = outputType;
        }

        public Type OutputType { get; private set; }
    }

    /// <summary>
    /// BaseCmdlet
    /// </summary>
    public abstract class BaseCmdlet : PSCmdlet
    {
        #region Public Methods

        /// <summary>
        /// ProcessRecordInternal
        /// </summary>
        protected abstract void ProcessRecordInternal();

        /// <summary>
        /// BeginProcessingInternal
        /// </summary>
        protected virtual void BeginProcessingInternal() { }

        /// <summary>
        /// EndProcessing Internal
        /// </summary>
        protected virtual void EndProcessingInternal() { }

        /// <summary>
        /// BeginProcessing
        /// </summary>
        protected sealed override void BeginProcessing()
        {
            // The full invocation line is traced before any derived setup runs, so it is logged
            // even when BeginProcessingInternal throws.
            LocalTrace.Instance.TraceMsg("Invocation.Line: " + MyInvocation.Line);
            // The tracer is disposed when the block exits, so begin-phase timing is closed even if
            // the derived setup throws.
            using (new ProfileTracer("Begin processing: " + this.MyInvocation.MyCommand.Name))
            {
                this.BeginProcessingInternal();
            }
        }

        /// <summary>
        /// ProcessRecord
        /// </summary>
        protected sealed override void ProcessRecord()
        {
            // ProcessRecord is sealed; derived cmdlets put per-record work in
            // ProcessRecordInternal, and it runs inside this tracer scope once per pipeline input.
            using (new ProfileTracer("Process record: " + this.MyInvocation.MyCommand.Name))
            {
                // Control the behaviors
                WriteVerbose(LocalizedStrings.DebugParameterSet(this.ParameterSetName));

                this.ProcessRecordInternal();
            }
        }

        /// <summary>
        /// EndProcessing
        /// </summary>
        protected sealed override void EndProcessing()
        {
            // EndProcessing is sealed so the tracer scope always wraps the derived end logic.
            using (new ProfileTracer("End processing: " + this.MyInvocation.MyCommand.Name))
            {
                this.EndProcessingInternal();
            }
        }

        #endregion


        //worker method to handle the errors of an operation
        //Each error is written out and traced.
        //Returns true when there was no error, false otherwise so that the caller can abort the operation
        internal bool CheckError(ErrorRecord[] errors)
        {
            // A null or empty error array counts as success, so callers can pass model error lists
            // directly without a check.
            if ((errors == null)
                || (errors.Length == 0))
            {
                return true;
            }

            // Every error is written, not just the first, so the user sees all failures before the
            // caller aborts.
            foreach (ErrorRecord e in errors)
            {
                //Writes the error
                WriteError(e);
                LocalTrace.Instance.TraceMsg(e.ToString());
            }

            return false;
        }

        /// <summary>
        /// Returns true if any value matches any case-insensitive wildcard; a null or empty filter
        /// list matches everything, which means an omitted name filter returns all items.
        /// </summary>
        internal static bool FilterStrings(string[] wildcards, params string[] values)
        {
            if (wildcards == null || wildcards.Length == 0)
            {
                return true;
            }
            foreach (string filter in wildcards)
            {
                // The pattern is built once per filter and reused for every value.
                WildcardPattern pattern = new WildcardPattern(filter, WildcardOptions.IgnoreCase);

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
    }
}
