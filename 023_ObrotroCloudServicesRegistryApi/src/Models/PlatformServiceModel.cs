namespace Obrotro.CloudServices.Registry.Api.Models;

/// <summary>
/// <inheritdoc/>
/// </summary>
public class PlatformServiceModel
{
    /// <summary>
    /// <inheritdoc/>
    /// </summary>
    public string Name { get; set; } = null!;

    /// <summary>
    /// <inheritdoc/>
    /// </summary>
    public string ReleaseAFqdn { get; set; } = null!;

    /// <summary>
    /// <inheritdoc/>
    /// </summary>
    public string ReleaseBFqdn { get; set; } = null!;

    /// <summary>
    /// <inheritdoc/>
    /// </summary>
    public string CanariedFqdn { get; set; } = null!;

    /// <summary>
    /// <inheritdoc/>
    /// </summary>
    public bool IsGlobal { get; set; }
}
