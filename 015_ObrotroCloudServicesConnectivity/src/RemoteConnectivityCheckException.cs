/*
 * Signals a failed remote connectivity call; the client passes the original error's message and
 * the error itself as the inner exception.
 */
using System;

namespace Obrotro.CloudServices.ConnectivityCheck.Contracts
{
    [Serializable]
    public class RemoteConnectivityCheckException : Exception
    {
        public RemoteConnectivityCheckException()
        {
        }

        public RemoteConnectivityCheckException(string message)
        : base(message)
        {
        }

        public RemoteConnectivityCheckException(string message, Exception innerException)
        : base(message, innerException)
        {
        }
    }
}
