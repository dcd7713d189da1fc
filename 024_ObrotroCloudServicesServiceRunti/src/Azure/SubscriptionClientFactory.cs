/*
 * Creates a Service Bus subscription client for the given topic and subscription, then wraps it;
 * the wrapper constructor rejects a null client.
 */
using Microsoft.ServiceBus.Messaging;

namespace Obrotro.CloudServices.ServiceRuntime.Azure
{
    public sealed class SubscriptionClientFactory : ISubscriptionClientFactory
    {
        public ISubscriptionClientWrapper CreateFromConnectionString(string connectionString, string topicPath, string subscriptionName)
        {
            var subscriptionClient = SubscriptionClient.CreateFromConnectionString(connectionString, topicPath, subscriptionName);
            return new SubscriptionClientWrapper(subscriptionClient);
        }
    }
}
