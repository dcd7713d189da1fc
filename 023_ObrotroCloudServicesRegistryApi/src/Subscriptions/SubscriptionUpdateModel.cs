namespace Obrotro.CloudServices.Registry.Api.Subscriptions;

/// <summary>
/// A payload with properties used to update subscriptions
/// </summary>
public class SubscriptionUpdateModel
{
    /// <summary>
    /// Comma separated list of customers to be filtered
    /// E.g. asdf12345, zxcv67890
    /// </summary>
    public string? CustomerFilter { get; set; }

    /// <summary>
    /// Comma separated list of Geos to be filtered
    /// E.g. US, EU
    /// </summary>
    public string? CustomerGeoFilter { get; set; }

    /// <summary>
    /// An ObjectType filter to be applied for receiving events
    /// for a particular ObjectType such as Subscription,
    /// Customer, Customer.Service
    /// </summary>
    public string? ObjecTypeFilter { get; set; }

    /// <summary>
    /// A ChangeType filter to be applied for receiving events
    /// for a particular ChangeType such as CustomerCreated,
    /// SubscriptionRemoved, DesktopCreated etc
    /// </summary>
    public string? ChangeTypeFilter { get; set; }

    /// <summary>
    /// A Profile filter to be applied for receiving events
    /// for a particular service profile
    /// </summary>
    public string? ServiceProfileFilter { get; set; }

    /// <summary>
    /// A Service Profile Subscription filter to be applied for receiving events
    /// for a particular service profile subscription
    /// This is an optional parameter.
    /// </summary>
    public string? ServiceProfileChangeEventsSubscription { get; set; }

    /// <summary>
    /// A caller identity filter to be applied for receiving events
    /// for a particular caller identity
    /// </summary>
    public string? CallerServiceIdentityFilter { get; set; }

    /// <summary>
    /// A Geo filter to be applied for receiving events
    /// for a particular Geo such as US, EU, AP
    /// </summary>
    public string? GeoFilter { get; set; }

    /// <summary>
    /// A Resource provider filter to be applied for receiving events
    /// for a particular resource provider such as Core.Directory,
    /// Core.Platform
    /// </summary>
    public string? ResourceProviderFilter { get; set; }
}
