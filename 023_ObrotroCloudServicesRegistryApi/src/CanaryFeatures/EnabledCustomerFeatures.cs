namespace Obrotro.CloudServices.Registry.Api.CanaryFeatures;

using System.Collections.Generic;

/// <summary>
/// Enabled customer features.
/// </summary>
public sealed class EnabledCustomerFeatures
{
    /// <summary>
    /// The features.
    /// </summary>
    public IEnumerable<string> Features { get; set; } = null!;
}
