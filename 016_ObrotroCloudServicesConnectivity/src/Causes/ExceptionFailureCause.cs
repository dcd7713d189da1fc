/*
 * Wraps a caught exception as a failure cause whose description is that exception's message,
 * keeping the exception itself reachable.
 */
using System;

namespace Obrotro.CloudServices.ConnectivityCheck.Causes
{
    public class ExceptionFailureCause : Cause
    {
        public Exception Exception { get; }

        public ExceptionFailureCause(Exception caughtException)
        {
            Exception = caughtException;
            Description = caughtException.Message;
        }
    }
}
