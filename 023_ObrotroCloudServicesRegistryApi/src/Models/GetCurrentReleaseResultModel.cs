namespace Obrotro.CloudServices.Registry.Api.Models;


/// <summary>
///<inheritdoc/> 
/// </summary>
public sealed class GetCurrentReleaseResultModel
{
    /// <summary>
    /// <inheritdoc/>
    /// </summary>
    public string Stable { get; set; } = null!;

    /// <summary>
    /// <inheritdoc/>
    /// </summary>
    public string Staged { get; set; } = null!;
}
