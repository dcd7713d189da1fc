namespace Obrotro.CloudServices.Registry.Api.CanaryFeatures;

/// <summary>
/// Canary feature state information.
/// </summary>
public sealed class FeatureState
{
    /// <summary>
    /// The feature name.
    /// </summary>
    public string Feature { get; set; } = null!;

    /// <summary>
    /// The feature state. <see cref="FeatureOptions"/> for states.
    /// </summary>
    public int State { get; set; }
}
