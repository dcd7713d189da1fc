namespace Obrotro.CloudServices.Registry.Api.Models;

/// <summary>
/// Terms of service model
/// </summary>
public class MasterTermsOfServiceModel
{
    /// <summary>
    /// Terms of service version
    /// </summary>
    public string Version { get; set; } = null!;

    /// <summary>
    /// Terms of service HTML content URI
    /// </summary>
    public string HtmlContentUri { get; set; } = null!;

    /// <summary>
    /// Terms of service RTF content URI
    /// </summary>
    public string RtfContentUri { get; set; } = null!;

    /// <summary>
    /// The sample of the model
    /// </summary>
    internal static MasterTermsOfServiceModel Sample => new()
    {
        Version = "1.1",
        HtmlContentUri = "https://docs.provider.example/terms/en/terms.html",
        RtfContentUri = "https://docs.provider.example/terms/en/terms.rtf"
    };
}
