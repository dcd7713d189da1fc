namespace Obrotro.CloudServices.Registry.Api.Models;

/// <summary>
/// <inheritdoc/>
/// </summary>
public class DefaultDomain
{
    /// <summary>
    /// <inheritdoc/>
    /// </summary>
    public string DomainName { get; set; } = null!;

    /// <summary>
    /// <inheritdoc/>
    /// </summary>
    public string ForestName { get; set; } = null!;
}
