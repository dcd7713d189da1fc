using System;
using System.Threading.Tasks;
using Obrotro.CloudServices.SignalBus.Client;
using Obrotro.CloudServices.SignalBus.Client.Models;

namespace Obrotro.CloudServices.SignalBus.Galnozo
{
    /// <summary>
    /// Provides a SignalBus host kernel
    /// </summary>
    public interface ISignalBusHostKernel2 : ISignalBusHostKernel, IDisposable
    {
        /// <summary>
        /// Clients can invoke this function to send a protocol message to the server.
        /// </summary>
        /// <param name="message">The message to be sent.</param>
        Task SendAsync(ProtocolMessage message);
    }
}
