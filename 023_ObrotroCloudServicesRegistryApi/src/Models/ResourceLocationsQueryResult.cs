namespace Obrotro.CloudServices.Registry.Api.Models;

using System.Collections.Generic;

/// <summary>
/// Get resource locations result
/// </summary>
public sealed class ResourceLocationsQueryResult
{
    /// <summary>
    /// Resource location models. <inheritdoc cref="ResourceLocationModel"/>
    /// </summary>
    public IEnumerable<ResourceLocationWithCustomerModel> Results { get; set; } = null!;

    /// <summary>
    /// Number of resource locations
    /// </summary>
    public int Count { get; set; }

    /// <summary>
    /// ContinuationToken is a string used verify which part of the list should be returned.
    /// </summary>
    public string ContinuationToken { get; set; } = null!;
}
