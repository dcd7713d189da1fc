/*
 * One message for an edge server: its customer, id, priority, state, type, information text, retry
 * count and created, first-sent, last-sent and updated times.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.Messaging;

using System;

public sealed class EdgeServerMessageModel
{
    public DateTime? CreatedDateTime { get; set; }
    
    public string Customer { get; set; }
    
    public string EdgeServerId { get; set; }

    public DateTime? FirstSentDateTime { get; set; }
    
    public string Information { get; set; }

    public DateTime? LastSentDateTime { get; set; }
    
    public Guid? Id { get; set; }
    
    public int Priority { get; set; }
    
    public MessageState State { get; set; }
    
    public MessageType Type { get; set; }
    
    public DateTime? UpdatedDateTime { get; set; }
    
    /// <summary>
    /// A plain int retry count, zero by default.
    /// </summary>
    public int Retry { get; set; }
}
