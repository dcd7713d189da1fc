using System;
using System.Diagnostics;
using System.Linq;

namespace Obrotro.XenApp.Service
{
    /// <summary>
    /// Base class for models, creates an error handler, traces method entry/exit
    /// and logs errors
    /// </summary>
    public class TraceModelBase : IDisposable
    {
        private ErrorHandler eh;

        #region Constructors
        
        /// <summary>
        /// Constructs a TraceModelBase object, creating a new error handler
        /// and tracing method entry
        /// </summary>
        /// <param name="msg">The message to log on method entry</param>
        public TraceModelBase(string msg)
        {
            Handler = new ErrorHandler();
            Message = msg;
            LocalTrace.TraceInformation("Enter " + Message);
        }

        /// <summary>
        /// Constructs a TraceModelBase object, given an existing handler object,
        /// tracing method entry
        /// </summary>
        /// <param name="msg">The message to log on method entry</param>
        /// <param name="handler">An existing error handler</param>
        public TraceModelBase(string msg, ErrorHandler handler)
        {
            // The handler is not checked for null, and Dispose and TaskResults dereference it. A
            // shared handler also brings other models' errors into the exit count and the results.
            Handler = handler;
            Message = msg;
            LocalTrace.TraceInformation("Enter " + Message);
        }

        /// <summary>
        /// Constructs a TraceModelBase object for an Add*ToXenApp cmdlet, creating a new error handler
        /// and tracing method entry
        /// </summary>
        /// <param name="msg">The message to log on method entry</param>
        /// <param name="isAddCmdlet">Whether the current cmdlet is an Add*ToXenApp cmdlet which requires special handling</param>
        public TraceModelBase(string msg, Boolean isAddCmdlet)
            : this(msg)
        {
            // The chained constructor has already traced entry before this flag is set.
            IsAddCmdlet = isAddCmdlet;
        }

        #endregion

        #region Properties
        /// <summary>
        /// Retrieves the whether the cmdlet is an Add*ToXenApp cmdlet
        /// </summary>
        public Boolean IsAddCmdlet { get; set; }

        /// <summary>
        /// Retrieves the error handler object
        /// </summary>
        public ErrorHandler Handler
        {
            [DebuggerStepThrough]
            get { return eh; }
            private set { eh = value; }
        }
        
        /// <summary>
        /// Retrieves the entry message
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// Retrieves the task results
        /// </summary>
        public TaskResults TaskResults
        {
            get
            {
                // Builds a new TaskResults on each read from the handler's current state, so
                // reading it before disposal returns only the errors collected so far.
                return new TaskResults() { ErrorItems = Handler.Errors, PassthruItems = Handler.PassthruItems };
            }
        }

        #endregion
        
        #region Public methods

        /// <summary>
        /// Traces method exit together with the number of errors.
        /// </summary>
        /// <param name="disposing">Whether the call comes from Dispose rather than the finalizer</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the explicit Dispose path traces exit. During finalization, managed objects
                // such as the handler may already be finalized, so the finalizer writes nothing.
                LocalTrace.TraceInformation("Exit " + Message + " Errors = " + Handler.Errors.Length);
            }
        }

        /// <summary>
        /// Default Finalizer
        /// </summary>
        ~TraceModelBase()
        {
            Dispose(false);
        }

        /// <summary>
        /// Default Dispose method
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Stops the finalizer from running after exit has been traced.
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
