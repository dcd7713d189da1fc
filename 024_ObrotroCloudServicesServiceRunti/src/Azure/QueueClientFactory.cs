using Microsoft.ServiceBus.Messaging;

namespace Obrotro.CloudServices.ServiceRuntime.Azure
{
    /// <summary>
    /// Factory implementation to create instances of <see cref="IQueueClientWrapper"/>
    /// backed by <see cref="Microsoft.ServiceBus.Messaging.QueueClient"/>
    /// </summary>
    public sealed class QueueClientFactory : IQueueClientFactory
    {
        public IQueueClientWrapper CreateFromConnectionString(string connectionString, string path)
        {
            // Each call creates a new queue client, and its lifetime belongs to the caller.
            return new QueueClientWrapper(QueueClient.CreateFromConnectionString(connectionString, path));
        }
    }
}
