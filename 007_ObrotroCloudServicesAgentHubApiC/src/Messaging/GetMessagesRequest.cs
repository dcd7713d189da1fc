/*
 * Names the edge server whose messages are requested.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.Messaging;

public sealed class GetMessagesRequest
{
    public string EdgeServerId { get; set; }
}
