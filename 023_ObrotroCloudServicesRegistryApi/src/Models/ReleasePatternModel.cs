namespace Obrotro.CloudServices.Registry.Api.Models;


/// <summary>
/// <inheritdoc/>
/// </summary>
public sealed class CustomersReleaseModel
{
    /// <summary>
    /// <inheritdoc/>
    /// </summary>
    public string[] Customers { get; set; } = null!;
}

/// <summary>
/// <inheritdoc/>
/// </summary>
public sealed class CustomersReleaseResultModel
{
    /// <summary>
    /// <inheritdoc/>
    /// </summary>
    public CustomerReleaseModel[] CustomersRelease { get; set; } = null!;
}
