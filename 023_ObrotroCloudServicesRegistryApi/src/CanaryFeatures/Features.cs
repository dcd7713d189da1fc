namespace Obrotro.CloudServices.Registry.Api.CanaryFeatures;

using System.Collections.Generic;

/// <summary>
/// Canary feature state collection.
/// </summary>
public sealed class Features
{
    /// <summary>
    /// The canary features.
    /// </summary>
    public IEnumerable<FeatureState> Items { get; set; } = null!;
}
