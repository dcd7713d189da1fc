namespace Obrotro.CloudServices.Registry.Api.ChangeEvents;

/// <summary>
/// Model for create/update property feed.
/// </summary>
public sealed class PropertyFeedModel
{
    /// <summary>
    /// Property name.
    /// </summary>
    public string? Name { get; set; }

    /// <summary>
    /// Property value.
    /// </summary>
    public string? Value { get; set; }
}
