/*
 * Event arguments that report a reconnect with its reason and whether it has started or completed.
 */
using System;

namespace Obrotro.CloudServices.SignalBus.Client
{
    public sealed class ReconnectEventArgs : EventArgs
    {
        public enum ReconnectStatus
        {
            Started,
            Completed
        }
        
        public ReconnectEventArgs(string reason, ReconnectStatus status)
        {
            Reason = reason;
            Status = status;
        }

        public string Reason { get; }
        public ReconnectStatus Status { get; }
    }
}
