#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.Messaging;

/// <summary>
/// Current retry count and the maximum number of retries.
/// </summary>
public sealed class RetryInformation
{
    public int Count { get; set; }
    
    public int Max { get; set; }
}
