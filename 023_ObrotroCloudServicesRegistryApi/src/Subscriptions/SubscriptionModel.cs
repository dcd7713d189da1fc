namespace Obrotro.CloudServices.Registry.Api.Subscriptions;

/// <summary>
/// Subscription payload
/// </summary>
public sealed class SubscriptionModel
{
    /// <summary>
    /// Change event notification connection string to
    /// topic name generated.
    /// </summary>
    public string? ConnectionString { get; set; }

    /// <summary>
    /// Change event notification topic name generated
    /// </summary>
    public string? TopicName { get; set; }

    /// <summary>
    /// Change event notification subscription generated
    /// </summary>
    public string? Subscription { get; set; }

    /// <summary>
    /// Email ID of the contact person for the subscription
    /// </summary>
    public string? ContactEmail { get; set; }

    /// <summary>
    /// A Filter that is used for receiving change events
    /// </summary>
    public string? Filter { get; set; }

    /// <summary>
    /// True if it is disabled otherwise false
    /// </summary>
    public bool Disabled { get; set; }

    /// <summary>
    /// The sample of the model
    /// </summary>
    internal static SubscriptionModel Sample => new()
    {
        ConnectionString = "Endpoint=sb://test.servicebus.windows.net/;SharedAccessKeyName=Listen;SharedAccessKey=<shared-access-key>",
        TopicName = "ServiceProfiles",
        Subscription = "profile1",
        Filter = "ObjectType='Customer' and ChangeType='HealthDataRequest' and Geo='US'",
        ContactEmail = "admin@mail.example",
        Disabled = false
    };
}
