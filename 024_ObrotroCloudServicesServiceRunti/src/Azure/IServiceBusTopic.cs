/*
 * Service Bus topic abstraction that only sends messages asynchronously.
 */
using Microsoft.ServiceBus.Messaging;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.ServiceRuntime.Azure
{
    public interface IServiceBusTopic
    {
        Task SendAsync(BrokeredMessage message);
    }
}
