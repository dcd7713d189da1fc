namespace Obrotro.CloudServices.Registry.Api.CanaryFeatures;


/// <summary>
/// Feature customer model.
/// </summary>
public sealed class FeatureCustomer
{
    /// <summary>
    /// The Feature.
    /// </summary>
    public string Feature { get; set; } = null!;

    /// <summary>
    /// The customer name.
    /// </summary>
    public string Customer { get; set; } = null!;

    /// <summary>
    /// The option.
    /// </summary>
    public string Option { get; set; } = null!;

    /// <summary>
    /// The enabled state.
    /// </summary>
    public bool Enabled { get; set; }
}
