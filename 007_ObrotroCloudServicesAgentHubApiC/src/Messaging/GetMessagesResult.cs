/*
 * Wraps the edge server messages returned for a request.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.Messaging;

using System.Collections.Generic;

public sealed class GetMessagesResult
{
    public IEnumerable<EdgeServerMessageModel> EdgeServerMessages { get; set; }
}
