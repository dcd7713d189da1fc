namespace Obrotro.CloudServices.Registry.Api.Models;

/// <summary>
/// Create route payload
/// </summary>
public sealed class RouteCreateModel
{
    /// <summary>
    /// Resource location's route. E.g. AppDNA   .root.Europe.London
    /// </summary>
    public string Route { get; set; } = null!;

    /// <summary>
    /// Resource location's ID. E.g. 7e9a6b38-7a28-41ce-bb3d-697c5215a9ed
    /// </summary>
    public string ResourceLocationId { get; set; } = null!;
}
