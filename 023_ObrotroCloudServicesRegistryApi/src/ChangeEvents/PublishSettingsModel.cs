namespace Obrotro.CloudServices.Registry.Api.ChangeEvents;

/// <summary>
/// Model for publishing channel (ServiceBus or StorageQueues).
/// </summary>
public sealed class PublishSettingsModel
{
    /// <summary>
    /// ConnectionString for publishing.
    /// </summary>
    public string? ConnectionString { get; set; }
}
