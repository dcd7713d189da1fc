namespace Obrotro.CloudServices.Registry.Api.Models;

/// <summary>
/// Update route payload
/// </summary>
public sealed class RouteUpdateModel
{
    /// <summary>
    /// Resource location's ID. E.g. 7e9a6b38-7a28-41ce-bb3d-697c5215a9ed
    /// </summary>
    public string ResourceLocationId { get; set; } = null!;
}
