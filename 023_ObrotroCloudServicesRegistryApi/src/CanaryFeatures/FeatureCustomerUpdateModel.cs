namespace Obrotro.CloudServices.Registry.Api.CanaryFeatures;

/// <summary>
/// Update feature customer model.
/// </summary>
public sealed class FeatureCustomerUpdateModel
{
    /// <summary>
    /// The option.
    /// </summary>
    public string? Option { get; set; }

    /// <summary>
    /// The enabled state.
    /// </summary>
    public bool? Enabled { get; set; }
}
