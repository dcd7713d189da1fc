namespace Obrotro.CloudServices.Registry.Api.Models;

using System.Collections.Generic;

/// <summary>
/// <inheritdoc/>
/// </summary>
public class PlatformServicesModel
{
    /// <summary>
    /// <inheritdoc/>
    /// </summary>
    public IEnumerable<PlatformServiceModel> Services { get; set; } = null!;
}
