namespace Obrotro.CloudServices.Registry.Api.ChangeEvents;

using System.Collections.Generic;

/// <summary>
/// Model for create/update account record property feed.
/// </summary>
public sealed class AccountRecordPropertyFeedModel
{
    /// <summary>
    /// Property name.
    /// </summary>
    public string? Name { get; set; }

    /// <summary>
    /// Property value.
    /// </summary>
    public string? Value { get; set; }
}

/// <summary>
/// Model for create/update feed.
/// </summary>
public sealed class FeedModel
{
    /// <summary>
    /// The guid of the feed.
    /// </summary>
    public string? Guid { get; set; }

    /// <summary>
    /// List of hosts of the feed.
    /// </summary>
    public List<string>? Hosts { get; set; }

    /// <summary>
    /// Host selection strategy of the feed.
    /// </summary>
    public string? HostSelection { get; set; }

    /// <summary>
    /// Product feed is applied to.
    /// </summary>
    public string? Product { get; set; }

    /// <summary>
    /// Feed type.
    /// </summary>
    public string? FeedType { get; set; }

    /// <summary>
    /// Feed authorization capabilities.
    /// </summary>
    public List<string>? AuthCapabilities { get; set; }

    /// <summary>
    /// Keywords of the Feed.
    /// </summary>
    public List<string>? Keywords { get; set; }

    /// <summary>
    /// Custom properties of the feed.
    /// </summary>
    public List<PropertyFeedModel>? Properties { get; set; }

    /// <summary>
    /// Public endpoints of the feed.
    /// </summary>
    public IList<PublicEndpointFeedModel>? PublicEndpoints { get; set; }

    /// <summary>
    /// Account record properties of the feed.
    /// </summary>
    public IList<AccountRecordPropertyFeedModel>? AccountRecordProperties { get; set; }

    /// <summary>
    /// UI Properties of the feed.
    /// </summary>
    public IList<UiPropertyFeedModel>? UiProperties { get; set; }
}
