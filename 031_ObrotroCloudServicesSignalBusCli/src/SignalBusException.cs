using System;

namespace Obrotro.CloudServices.SignalBus.Client
{
    /// <summary>
    /// Base of the errors the signal bus client reports itself, such as a stream message that
    /// belongs to no session.
    /// </summary>
    [Serializable]
    public class SignalBusException : Exception
    {
        public SignalBusException()
        {
        }

        public SignalBusException(string message)
            : base(message)
        {
        }

        public SignalBusException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
