using Obrotro.CloudServices.SignalBus.Client.Models;

namespace Obrotro.CloudServices.SignalBus.Client
{
    /// <summary>
    /// Represents the data received over a multiplexing event stream.
    /// </summary>
    public interface IMultiplexingReceivedMessageParameters
    {
        /// <summary>
        /// The data associated with the request.
        /// </summary>
        Message Request { get; }
    }
}
