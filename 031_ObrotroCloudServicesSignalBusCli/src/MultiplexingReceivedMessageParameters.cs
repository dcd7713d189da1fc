/*
 * Pairs a received request message with the multiplexing connection parameters it arrived on, for
 * handlers of incoming messages.
 */
namespace Obrotro.CloudServices.SignalBus.Client
{
    public sealed class MultiplexingReceivedMessageParameters : IMultiplexingReceivedMessageParameters
    {
        public MultiplexingReceivedMessageParameters(
            MultiplexingConnectionParameters connectionParameters, 
            Message request)
        {
            ConnectionParameters = connectionParameters;
            Request = request;
        }
        
        public Message Request { get;  }

        public MultiplexingConnectionParameters ConnectionParameters { get; }
    }
}
