namespace Obrotro.CloudServices.Registry.Api.Models;

/// <summary>
/// <inheritdoc/>
/// </summary>
public class CustomerCreateModel
{
    /// <summary>
    /// <inheritdoc/>
    /// </summary>
    public string Name { get; set; } = null!;

    /// <summary>
    /// <inheritdoc/>
    /// </summary>
    public string[] Features { get; set; } = null!;
}
