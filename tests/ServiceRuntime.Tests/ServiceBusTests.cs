/*
 * Sends one DataContract-serialized event to a topic and reads it back through a subscription
 * client. It then checks that completing the message removes it, so a second short receive gets
 * nothing.
 */
using System;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Microsoft.ServiceBus.Messaging;
using Obrotro.CloudServices.ServiceRuntime.Azure;
using Xunit;

namespace ServiceRuntime.Tests
{
    public class ServiceBusTests
    {
        private const string ConnectionString = "Endpoint=sb://events.servicebus.local/;SharedAccessKeyName=send;SharedAccessKey=local";

        /// <summary>
        /// BrokeredMessage serializes the body with DataContractSerializer, so GetBody needs these
        /// attributes to rebuild CustomerId.
        /// </summary>
        [DataContract]
        public class CustomerEvent
        {
            [DataMember]
            public string CustomerId { get; set; }
        }

        [Fact]
        public async Task A_message_sent_to_a_topic_is_received_once_by_its_subscription()
        {
            var subscription = new SubscriptionClientFactory().CreateFromConnectionString(ConnectionString, "customers", "billing");
            var topic = new ServiceBusTopic(ConnectionString, "customers");

            await topic.SendAsync(new BrokeredMessage(new CustomerEvent { CustomerId = "acme" }));
            var message = await subscription.ReceiveAsync(TimeSpan.FromSeconds(5));
            await message.CompleteAsync();

            Assert.Equal("acme", message.GetBody<CustomerEvent>().CustomerId);
            // ReceiveAsync returns null when nothing arrives within the timeout. The earlier
            // CompleteAsync is what keeps the message from being delivered again.
            Assert.Null(await subscription.ReceiveAsync(TimeSpan.FromMilliseconds(200)));
            subscription.Close();
        }
    }
}
