/*
 * Traces an Enter line when constructed and an Exit line when disposed, so a using block brackets
 * a region in the trace. The finalizer path writes nothing.
 */
namespace Obrotro.Common.Commands
{
    using System;

    internal class ProfileTracer : IDisposable
    {
        private string _msg;

        public ProfileTracer(string msg)
        {
            _msg = msg;
            LocalTrace.Instance.TraceEntryExit(_msg + " : Enter");
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                LocalTrace.Instance.TraceEntryExit(_msg + " : Exit");
            }
        }

        ~ProfileTracer()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
