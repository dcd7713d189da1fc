namespace Obrotro.CloudServices.Registry.Api.Models;

/// <summary>
/// Represents the details of a Resource location.
/// </summary>
public class ResourceLocationModel
{
    /// <summary>
    /// Gets or sets the unique identifier of the resource location.
    /// </summary>
    public string? Id { get; set; }

    /// <summary>
    /// Gets or sets the name of the resource location.
    /// </summary>
    public string? Name { get; set; }

    /// <summary>
    /// Gets or sets if the resource location is only available in internal environments.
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
    /// Returns a sample instance of <see cref="ResourceLocationModel"/> with predefined values.
    /// </summary>
    public static ResourceLocationModel Sample => new()
    {
        Id = "c23d033c-6836-4876-b847-4776cb7727fc",
        Name = "MyResourceLocation",
        InternalOnly = false,
        TimeZone = "Eastern Standard Time",
        ReadOnly = false
    };
}
