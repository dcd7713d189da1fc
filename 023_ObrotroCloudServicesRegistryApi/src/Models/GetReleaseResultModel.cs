namespace Obrotro.CloudServices.Registry.Api.Models;

using System.Net;

/// <summary>
/// <inheritdoc/>
/// </summary>
public sealed class GetReleaseResultModel
{
    /// <summary>
    /// <inheritdoc/>
    /// </summary>
    public string Release { get; set; } = null!;

    /// <summary>
    /// <inheritdoc/>
    /// </summary>
    public string Option { get; set; } = null!;

    /// <summary>
    /// <inheritdoc/>
    /// </summary>
    public HttpStatusCode HttpStatusCode { get; set; }
}
