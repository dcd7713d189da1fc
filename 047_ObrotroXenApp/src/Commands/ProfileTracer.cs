namespace Obrotro.XenApp.Commands
{
    using System;

    //  <summary>
    //   This is a helper class to debug out the logs during the execution of powershell sdk commands. This class logs the
    //   enter and exit of each commands.
    //  </summary>
    internal class ProfileTracer : IDisposable
    {
        //  <summary>
        //   _msg represents the string to be printed as part of the trace messages.
        //  </summary>
        string _msg;

        #region Public Methods

        //  <summary>
        //   Constructor for ProfileTracer class. This will initialize the private member _msg with "msg" parameter and log the
        //   information to the trace in the format that indicates the enter of this commands 
        //   <CommandName>:Enter
        //  </summary>
        public ProfileTracer(string msg)
        {
            _msg = msg;
            // A null msg concatenates as empty, giving " : Enter".
            LocalTrace.Instance.TraceEntryExit(_msg + " : Enter");
        }

        //  <summary>
        //   This functions handles the logging of the trace messages base on the disposing variable.
        //   Once the execution enters this function, it will log the messages in the format that indicates the exit of this
        //   command <CommandName>: Exit 
        //  </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Exit is written only on an explicit Dispose call; the finalizer path passes
                // false, so a tracer that is never disposed logs no Exit line.
                LocalTrace.Instance.TraceEntryExit(_msg + " : Exit");
            }
        }

        ~ProfileTracer()
        {
            Dispose(false);
        }

        //  <summary>
        //   This function logs the exit of the command once the execution of the command
        //   exits the tasks specific to this command.
        //  </summary>
        public void Dispose()
        {
            Dispose(true);
            // After an explicit dispose the finalizer is no longer needed, so it is suppressed.
            GC.SuppressFinalize(this);
        }

        #endregion Public Methods
    }
}
