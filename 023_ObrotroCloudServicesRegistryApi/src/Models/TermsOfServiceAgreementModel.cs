namespace Obrotro.CloudServices.Registry.Api.Models;

/// <summary>
/// Terms of service agreement model
/// </summary>
public class TermsOfServiceAgreementModel
{
    /// <summary>
    /// Reseller ID
    /// </summary>
    public string ResellerId { get; set; } = null!;

    /// <summary>
    /// The accepted terms of service version
    /// </summary>
    public string Version { get; set; } = null!;
}
