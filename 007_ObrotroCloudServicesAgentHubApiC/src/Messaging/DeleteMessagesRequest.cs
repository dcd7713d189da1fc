/*
 * Identifies the customer and edge server whose messages are deleted.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.Messaging;

public sealed class DeleteMessagesRequest
{
    public string CustomerId { get; set; }
    
    public string EdgeServerId { get; set; }
}
