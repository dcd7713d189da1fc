namespace Obrotro.CloudServices.Registry.Api.ChangeEvents;

using System.Collections.Generic;

/// <summary>
/// Model for create/update public endpoint feed.
/// </summary>
public sealed class PublicEndpointFeedModel
{
    /// <summary>
    /// The alias Reference  of the url.
    /// </summary>
    public string? Id { get; set; }

    /// <summary>
    /// Url of the public endpoint .
    /// </summary>
    public string? Url { get; set; }

    /// <summary>
    /// Capabilities the public endpoint has.
    /// </summary>
    public IList<string>? Capabilities { get; set; }
}
