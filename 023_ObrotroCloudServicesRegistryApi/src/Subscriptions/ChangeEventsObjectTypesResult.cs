namespace Obrotro.CloudServices.Registry.Api.Subscriptions;

using System.Collections.Generic;

/// <summary>
/// A list of object type 
/// </summary>
public sealed class ChangeEventsObjectTypesResult
{
    /// <summary>
    /// A list of object type 
    /// </summary>
    public IEnumerable<ChangeEventsObjectTypeResult>? Items { get; set; }
}
