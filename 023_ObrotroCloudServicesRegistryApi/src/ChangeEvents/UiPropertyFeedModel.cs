namespace Obrotro.CloudServices.Registry.Api.ChangeEvents;

/// <summary>
/// Model for create/update feed UI property
/// </summary>
public sealed class UiPropertyFeedModel
{
    /// <summary>
    /// Property name
    /// </summary>
    public string? Name { get; set; }

    /// <summary>
    /// Property value
    /// </summary>
    public string? Value { get; set; }
}
