/*
 * Abstracts asynchronous sending of a single Azure Service Bus message.
 */
using System.Threading.Tasks;
using Azure.Messaging.ServiceBus;

namespace Obrotro.CloudServices.AutoUpdater.Core.Logger
{
    public interface IMessageSender
    {
        Task SendAsync(ServiceBusMessage message);
    }
}
