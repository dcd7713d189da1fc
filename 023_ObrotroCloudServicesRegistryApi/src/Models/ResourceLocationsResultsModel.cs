namespace Obrotro.CloudServices.Registry.Api.Models;

using System.Collections.Generic;

/// <summary>
/// Get resource locations result
/// </summary>
public class ResourceLocationsResultsModel
{
    /// <summary>
    /// An enumerable of Resource location models. <inheritdoc cref="ResourceLocationModel"/>
    /// </summary>
    public IEnumerable<ResourceLocationModel> Items { get; set; } = null!;

    /// <summary>
    /// Returns a sample ResourceLocationResultsModel.
    /// </summary>
    public static ResourceLocationsResultsModel Sample => new()
    {
        Items = new List<ResourceLocationModel>()
        {
            new ResourceLocationModel()
            {
                // Keep this identical to ResourceLocationModel.Sample so both samples describe the
                // same location.
                Id = "c23d033c-6836-4876-b847-4776cb7727fc",
                Name = "MyResourceLocation",
                InternalOnly = false,
                TimeZone = "Eastern Standard Time",
                ReadOnly = false
            }
        }
    };
}
