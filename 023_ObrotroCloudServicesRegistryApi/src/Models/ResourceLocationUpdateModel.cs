namespace Obrotro.CloudServices.Registry.Api.Models;

/// <summary>
/// Represents the details to update a Resource location.
/// </summary>
public class ResourceLocationUpdateModel
{
    /// <summary>
    /// Gets or sets the name of the resource location.
    /// </summary>
    public string? Name { get; set; }

    /// <summary>
    /// Gets or sets if the resource location is internal only.
    /// </summary>
    public bool InternalOnly { get; set; }

    /// <summary>
    /// Gets or sets the time zone of the resource location.
    /// </summary>
    public string? TimeZone { get; set; }

    /// <summary>
    /// Gets or sets whether this is a read only resource location.
    /// </summary>
    public bool ReadOnly { get; set; }

    /// <summary>
    /// Returns a sample instance of <see cref="ResourceLocationUpdateModel"/> with predefined values.
    /// </summary>
    internal static ResourceLocationUpdateModel Sample => new()
    {
        Name = "MyResourceLocation",
        InternalOnly = false,
        TimeZone = "Eastern Standard Time",
        ReadOnly = false
    };
}
