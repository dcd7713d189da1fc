namespace Obrotro.CloudServices.Registry.Api.Subscriptions;

/// <summary>
/// A object type
/// </summary>
public sealed class ChangeEventsObjectTypeResult
{
    /// <summary>
    /// The object type
    /// </summary>
    public string? TypeName { get; set; }
}
