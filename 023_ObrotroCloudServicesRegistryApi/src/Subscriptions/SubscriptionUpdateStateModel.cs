namespace Obrotro.CloudServices.Registry.Api.Subscriptions;

/// <summary>
/// Change event notification subscription state model
/// To be used for updating subscription state.
/// </summary>
public class SubscriptionUpdateStateModel
{
    /// <summary>
    /// True to disable subscription otherwise false
    /// </summary>
    public bool Disabled { get; set; }

    /// <summary>
    /// The sample of the model
    /// </summary>
    internal static SubscriptionUpdateStateModel Sample => new()
    {
        Disabled = true
    };
}
