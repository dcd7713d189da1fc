namespace Obrotro.CloudServices.Registry.Api.ChangeEvents;

using System.Collections.Generic;

/// <summary>
/// Model for create/update feeds.
/// </summary>
public sealed class FeedsModel
{
    /// <summary>
    /// The configuration url of the feed schema.
    /// </summary>
    public string? ConfigurationUrl { get; set; }

    /// <summary>
    /// The description of the feed schema.
    /// </summary>
    public string? FeedDescription { get; set; }

    /// <summary>
    /// List of feed model.
    /// </summary>
    public List<FeedModel>? Feeds { get; set; }
}
