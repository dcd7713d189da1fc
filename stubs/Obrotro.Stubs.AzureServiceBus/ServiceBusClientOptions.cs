// Stand-in for the client options of Azure.Messaging.ServiceBus (ServiceBusClientOptions, ServiceBusTransportType) and
// the client constructor that takes them. Every transport reaches the same folder store, so the options are kept but
// change nothing.
namespace Azure.Messaging.ServiceBus
{
    public enum ServiceBusTransportType
    {
        AmqpTcp = 0,
        AmqpWebSockets = 1
    }

    public class ServiceBusClientOptions
    {
        public ServiceBusTransportType TransportType { get; set; } = ServiceBusTransportType.AmqpTcp;
    }

    public partial class ServiceBusClient
    {
        public ServiceBusClient(string connectionString, ServiceBusClientOptions options) : this(connectionString)
        {
            Options = options ?? new ServiceBusClientOptions();
        }

        public ServiceBusClientOptions Options { get; } = new ServiceBusClientOptions();
    }
}
