namespace Obrotro.CloudServices.Registry.Api.Models;

/// <summary>
/// Represents a resource location count result.
/// </summary>
public class ResourceLocationsCountResultsModel
{
    /// <summary>
    /// Gets the count of resource locations.
    /// </summary>
    public int Count { get; set; }

    /// <summary>
    /// Returns an example instance of <see cref="ResourceLocationsCountResultsModel"/>.
    /// </summary>
    public static ResourceLocationsCountResultsModel Sample => new()
    {
        Count = 1
    };
}
