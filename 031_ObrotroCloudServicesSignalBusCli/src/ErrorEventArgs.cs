/*
 * Event arguments that carry a single exception to error event handlers.
 */
using System;

namespace Obrotro.CloudServices.SignalBus.Client
{
    public sealed class ErrorEventArgs : EventArgs
    {
        public ErrorEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }
    }
}
