/*
 * Sends messages to a Service Bus topic through a TopicClient created once in the constructor. One
 * constructor takes the topic name separately, while the other relies on the connection string
 * alone to identify the entity.
 */
using Microsoft.ServiceBus.Messaging;
using System;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.ServiceRuntime.Azure
{
    public sealed class ServiceBusTopic : IServiceBusTopic
    {
        private readonly TopicClient _topicClient;

        public ServiceBusTopic(string connectionString, string topicName)
        {
            // Blank or whitespace-only values raise ArgumentNullException rather than
            // ArgumentException, which matters to callers that catch by exception type.
            if (string.IsNullOrWhiteSpace(connectionString))
            {
                throw new ArgumentNullException(nameof(connectionString));
            }

            if (string.IsNullOrWhiteSpace(topicName))
            {
                throw new ArgumentNullException(nameof(topicName));
            }

            _topicClient = TopicClient.CreateFromConnectionString(connectionString, topicName);
        }

        public ServiceBusTopic(string connectionString)
        {
            if (string.IsNullOrWhiteSpace(connectionString))
            {
                throw new ArgumentNullException(nameof(connectionString));
            }

            _topicClient = TopicClient.CreateFromConnectionString(connectionString);
        }

        public Task SendAsync(BrokeredMessage message)
        {
            return _topicClient.SendAsync(message);
        }
    }
}
