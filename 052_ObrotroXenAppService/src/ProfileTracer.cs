/*
 * Writes a trace line when created and another when disposed, so a using block around code
 * brackets its entry and exit; given an ErrorHandler, the exit line also reports how many errors
 * it holds.
 */
using System;

namespace Obrotro.XenApp.Service
{
    internal class ProfileTracer : IDisposable
    {
        private string _msg;
        private ErrorHandler _handler;

        public ProfileTracer(string msg)
        {
            _msg = msg;
            LocalTrace.Instance.TraceEntryExit(_msg + " : Enter");

        }

        public ProfileTracer(string msg, ErrorHandler handler)
        {
            _handler = handler;
            _msg = msg;
            LocalTrace.Instance.TraceEntryExit(_msg + " : Enter");
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Without a handler the exit goes through the same entry/exit trace as the
                // constructor; with one, it goes to information tracing with the error count.
                if (_handler == null)
                {
                    LocalTrace.Instance.TraceEntryExit(_msg + " : Exit");
                }
                else
                {
                    LocalTrace.TraceInformation(_msg + " : Exit. Errors = " + _handler.Errors.Length);
                }
            }
        }

        ~ProfileTracer()
        {
            // Passing false writes nothing, so an undisposed tracer never logs its exit.
            this.Dispose(false);
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
